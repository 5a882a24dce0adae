/// <summary>
/// Accessory clothing item from page 0 of the clothes table, filled with id, name, asset paths and
/// color, and equipped at the "HatDummie" place.
/// </summary>
public class DataClothAccessory : DataEquippable, IFillableFromTable
{
    private const string baseName = "Accessories";

    /// <summary>
    /// Sets id directly instead of calling a base fill method, so only these five fields come from
    /// the row.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        id = table.GetValue("UID");
        name = table.GetValue("Name(locale)");
        assetPath = table.GetValue("Asset");
        assetMaterialPath = table.GetValue("Material Asset");
        color = Utils.StringToColor(table.GetValue("Color"));
        return true;
    }

    public static int tablePage { get { return 0; } }

    public static string path { get { return "Assets/Database/Clothes/Items/Accessories"; } }
    public static string listPath { get { return "Assets/Database/Clothes/AccessoriesList.asset"; } }

    public override string equipPlace { get { return "HatDummie"; } }
}
