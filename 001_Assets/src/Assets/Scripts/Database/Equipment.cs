using System.Collections.Generic;

public class Equipment : IFillableFromTable
{
    private static readonly string[] COLUMNS = { "Torso", "Legs", "Skeleton", "weapon", "Hat&Accessories" };

    private List<DataEquippable> _items = new List<DataEquippable>();

    public IEnumerable<DataEquippable> items
    {
        get { return _items; }
    }

    bool IFillableFromTable.FillFromTable(Table table)
    {
        _items.Clear();
        foreach (string column in COLUMNS)
        {
            foreach (string itemId in table.GetArrayValue(column))
            {
                Equip(itemId);
            }
        }
        return true;
    }

    public void AddItem(DataEquippable item)
    {
        if (item != null)
        {
            _items.Add(item);
        }
    }

    public void Equip(string itemId)
    {
        if (!string.IsNullOrEmpty(itemId))
        {
            DataEquippable item = GameManager.instance.database[itemId] as DataEquippable;
            AddItem(item);
            if (item is DataWeapon && itemId.Contains("Dual"))
            {
                AddItem(((DataWeapon)item).CreateSecondary());
            }
        }
    }
}
