using UnityEngine;

/// <summary>
/// Base for every table row. The id comes from the "UID" column.
/// </summary>
public class Data : IFillableFromTable
{
    public string id;

    /// <summary>
    /// Forwards to the virtual FillFromTable, so a subclass override is reached when the row is
    /// filled through the interface.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        return FillFromTable(table);
    }

    /// <summary>
    /// An id is valid only when it is non-empty and has no spaces or dots. A space would break the
    /// space-separated id lists read by DataSplitter.
    /// </summary>
    public virtual bool Validate()
    {
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }

        if (id.Contains(" "))
        {
            return false;
        }

        if (id.Contains("."))
        {
            return false;
        }

        return true;
    }

    protected virtual bool FillFromTable(Table table)
    {
        id = table.GetValue("UID");

        return true;
    }

    public virtual void PostFillFromTable()
    {
    }

    /// <summary>
    /// Loads from the database the items defined in the input string<<BR>>
    /// @param dat the string having the list of items contained in the database<<BR>>
    /// @param separator the items' separation characters<<BR>>
    /// @return the requested array of items of type contained in the input string
    public T[] DataSplitter<T>(string data, params char[] separator) where T : Data
    {
        // Null input returns null, not an empty array. An entry whose item is not a T becomes null
        // through the as cast.
        T[] arr = null;
        if (data != null)
        {
            string[] items = data.Split(separator);
            arr = new T[items.Length];

            for (int i = 0; i < arr.Length; i++)
            {
                string value = items[i].Trim();

                arr[i] = GameManager.instance.database[value] as T;
            }
        }
        return arr;
    }

    /// <summary>
    /// Loads the input item from the database<<BR>>
    /// @param id the item's ID<<BR>>
    /// @return the requested item loaded from the database
    public T FindItem<T>(string id) where T : Data
    {
        return FindItem<T>(id, null);
    }

    /// <summary>
    /// Loads the input item from the database<<BR>>
    /// @param id the item's ID<<BR>>
    /// @param tableNameForWarn the name of the table the item belongs to<<BR>>
    /// @return the requested item loaded from the database
    public T FindItem<T>(string id, string tableNameForWarn) where T : Data
    {
        T item = null;

        // The as cast yields null when the stored item has another type.
        item = GameManager.instance.database[id] as T;

        return item;
    }

    /// <summary>
    /// Loads from the database the item declared in the description of the mission, district, etc<<BR>>
    /// @param string itemName the item name<<BR>>
    /// @param assetPath the asset path<<BR>>
    /// @return the dataItem if the required item is found in the list of items loaded from the database
    public Data FindRewardItem(string itemName, params string[] assetPathes)
    {
        Data rewardItem = null;

        rewardItem = GameManager.instance.database[itemName];

        return rewardItem;
    }

    /// <summary>
    /// Rescales in place so the chances total 100. For example, 1, 1, 2 become 25, 25, 50. Expects
    /// a positive total.
    /// </summary>
    protected void NormalizeChances(Chanceable[] drops)
    {
        float sum = 0;
        for (int i = 0; i < drops.Length; i++)
        {
            sum += drops[i].chance;
        }

        sum = 100 / sum;
        for (int i = 0; i < drops.Length; i++)
        {
            drops[i].chance *= sum;
        }
    }

    /// <summary>
    /// Returns the raw total and leaves the array untouched.
    /// </summary>
    public static float CheckChancesSum(Chanceable[] drops)
    {
        float sum = 0;
        for (int i = 0; i < drops.Length; i++)
        {
            sum += drops[i].chance;
        }

        return sum;
    }


    /// <summary>
    /// Hook for replacing table values after loading. Empty by default.
    /// </summary>
    public virtual void Override()
    {
    }
}
