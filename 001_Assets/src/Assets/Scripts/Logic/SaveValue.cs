using System.Globalization;
using System.Text.Json;

public abstract class SaveValue
{
    public static implicit operator SaveValue(int value)
    {
        return new SaveNumber(value);
    }

    public static implicit operator SaveValue(bool value)
    {
        return new SaveNumber(value ? 1 : 0);
    }

    public static implicit operator SaveValue(string value)
    {
        return value == null ? null : new SaveString(value);
    }

    public static explicit operator int(SaveValue value)
    {
        return (int)ToDouble(value);
    }

    public static explicit operator float(SaveValue value)
    {
        return (float)ToDouble(value);
    }

    public static explicit operator bool(SaveValue value)
    {
        bool result;
        SaveString text = value as SaveString;
        if (text != null)
        {
            return bool.TryParse(text.value, out result) && result;
        }
        return ToDouble(value) != 0;
    }

    public static explicit operator string(SaveValue value)
    {
        SaveString text = value as SaveString;
        if (text != null)
        {
            return text.value;
        }
        SaveNumber number = value as SaveNumber;
        return number == null ? null : number.value.ToString(CultureInfo.InvariantCulture);
    }

    private static double ToDouble(SaveValue value)
    {
        SaveNumber number = value as SaveNumber;
        if (number != null)
        {
            return number.value;
        }
        double result;
        SaveString text = value as SaveString;
        return text != null && double.TryParse(text.value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    internal abstract void Write(Utf8JsonWriter writer);

    internal static SaveValue Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                SaveObject saveObject = new SaveObject();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    saveObject[property.Name] = Read(property.Value);
                }
                return saveObject;
            case JsonValueKind.Array:
                SaveArray saveArray = new SaveArray();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    saveArray.Add(Read(item));
                }
                return saveArray;
            case JsonValueKind.Number:
                return new SaveNumber(element.GetDouble());
            case JsonValueKind.String:
                return new SaveString(element.GetString());
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
