using System;

public class Card
{
    public string id { get; set; }

    public Data data { get; set; }

    public int amount { get; set; }

    public virtual void Init(Data data, string id)
    {
        this.data = data;
        this.id = id;
    }

    public virtual void Save(SaveArray inventoryArray)
    {
        SaveArray saveItem = new SaveArray();
        saveItem.Add(id);
        inventoryArray.Add(saveItem);
    }

    public virtual void Load(SaveArray saveItem)
    {
    }

    public virtual bool Uniq()
    {
        return false;
    }

    public virtual bool StatusChanged()
    {
        return false;
    }

    protected T GetValue<T>(SaveArray saveItem, int index, T defaultValue)
    {
        if (saveItem == null || index >= saveItem.Count || saveItem[index] == null)
        {
            return defaultValue;
        }

        SaveValue value = saveItem[index];
        object result;
        if (typeof(T) == typeof(int))
        {
            result = (int)value;
        }
        else if (typeof(T) == typeof(float))
        {
            result = (float)value;
        }
        else if (typeof(T) == typeof(bool))
        {
            result = (bool)value;
        }
        else
        {
            result = (string)value;
        }
        return (T)result;
    }
}
