using System;
using System.Globalization;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public static class GameSpyUtil
    {
        public static FieldType GetFieldType(object value) {
            if (value is int) {
                return FieldType.intValue;
            }
            if (value is bool) {
                return FieldType.booleanValue;
            }
            if (value is DateTime) {
                return FieldType.dateAndTimeValue;
            }
            if (value is byte[]) {
                return FieldType.binaryDataValue;
            }
            return FieldType.unicodeStringValue;
        }

        public static object GetFieldObject(Field field) {
            switch (field.Type) {
                case FieldType.intValue:
                    int intValue;
                    int.TryParse(field.ValueString, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue);
                    return intValue;
                case FieldType.booleanValue:
                    bool boolValue;
                    bool.TryParse(field.ValueString, out boolValue);
                    return boolValue;
                case FieldType.dateAndTimeValue:
                    DateTime dateValue;
                    if (DateTime.TryParse(field.ValueString, CultureInfo.InvariantCulture,
                                          DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dateValue)) {
                        return dateValue;
                    }
                    return field.ValueString;
                case FieldType.binaryDataValue:
                    return field.BinaryValue ?? new byte[0];
                default:
                    return field.ValueString;
            }
        }
    }
}
