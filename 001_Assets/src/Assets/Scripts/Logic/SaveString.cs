using System.Text.Json;

public class SaveString : SaveValue
{
    internal readonly string value;

    public SaveString(string value)
    {
        this.value = value;
    }

    internal override void Write(Utf8JsonWriter writer)
    {
        writer.WriteStringValue(value);
    }
}
