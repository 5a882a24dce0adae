using System.Collections.Generic;
using System.Text.Json;

public class SaveObject : SaveValue
{
    private Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();

    public SaveValue this[string key]
    {
        get
        {
            SaveValue value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
        set
        {
            _values[key] = value;
        }
    }

    internal override void Write(Utf8JsonWriter writer)
    {
        writer.WriteStartObject();
        foreach (KeyValuePair<string, SaveValue> pair in _values)
        {
            if (pair.Value != null)
            {
                writer.WritePropertyName(pair.Key);
                pair.Value.Write(writer);
            }
        }
        writer.WriteEndObject();
    }
}
