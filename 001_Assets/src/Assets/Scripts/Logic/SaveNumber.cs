using System.Text.Json;

public class SaveNumber : SaveValue
{
    internal readonly double value;

    public SaveNumber(double value)
    {
        this.value = value;
    }

    internal override void Write(Utf8JsonWriter writer)
    {
        writer.WriteNumberValue(value);
    }
}
