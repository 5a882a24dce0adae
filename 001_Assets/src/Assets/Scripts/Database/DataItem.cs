/*
 * Base for named database items: adds a name from the row, plus icon loaders that return null
 * unless a subclass overrides them.
 */
using UnityEngine;

public class DataItem : Data, IFillableFromTable
{
    public enum ItemType
    {
        Equippable,
        Currency,
        PowerUp,
        Building,
        NONE
    }

    public string name;

    public virtual Texture2D LoadBigIcon()
    {
        return null;
    }

    public virtual Texture2D LoadIcon()
    {
        return null;
    }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        name = table.GetValue("Name(locale)");
        return true;
    }

    public static ItemType GetItemType(DataItem item)
    {
        // Only Equippable, Currency and NONE are returned here, and the equippable test runs
        // first.
        if (item is DataEquippable)
            return ItemType.Equippable;
        if (item is DataMoney)
            return ItemType.Currency;

        return ItemType.NONE;
    }
}
