/// <summary>
/// Legs clothing item from page 2 of the clothes table; its fill reads id, name, model and material
/// asset paths and color straight from the row, and it keeps the empty equipPlace default.
/// </summary>
public class DataClothLegs : DataEquippable, IFillableFromTable
{
    private const string baseName = "Legs";

    bool IFillableFromTable.FillFromTable(Table table)
    {
        id = table.GetValue("UID");
        name = table.GetValue("Name(locale)");
        assetPath = table.GetValue("Asset");
        assetMaterialPath = table.GetValue("Material Asset");
        color = Utils.StringToColor(table.GetValue("Color"));
        return true;
    }

    public static int tablePage { get { return 2; } }

    public static string path { get { return "Assets/Database/Clothes/Items/Legs"; } }
    public static string listPath { get { return "Assets/Database/Clothes/LegsList.asset"; } }
}
