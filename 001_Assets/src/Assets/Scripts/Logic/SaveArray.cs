using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

public class SaveArray : SaveValue, IEnumerable
{
    private List<SaveValue> _items = new List<SaveValue>();

    public int Count
    {
        get { return _items.Count; }
    }

    public SaveValue this[int index]
    {
        get { return _items[index]; }
    }

    public void Add(SaveValue value)
    {
        _items.Add(value);
    }

    public IEnumerator GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    internal override void Write(Utf8JsonWriter writer)
    {
        writer.WriteStartArray();
        foreach (SaveValue item in _items)
        {
            if (item == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                item.Write(writer);
            }
        }
        writer.WriteEndArray();
    }
}
