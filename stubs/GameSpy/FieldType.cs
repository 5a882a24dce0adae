// Stand-in for Gamespy.Common.FieldType (GameSpy SDK): the column types of a Sake record.
namespace Gamespy.Common
{
	public enum FieldType
	{
		intValue,
		booleanValue,
		dateAndTimeValue,
		binaryDataValue,
		unicodeStringValue
	}
}
