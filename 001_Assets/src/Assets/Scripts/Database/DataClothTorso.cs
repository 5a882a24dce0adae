/// <summary>
/// Torso clothing item from page 1 of the clothes table; the empty constructor and the fill leave
/// equipPlace at the empty default.
/// </summary>
public class DataClothTorso : DataEquippable, IFillableFromTable
{
    private const string baseName = "Torsos";

    public DataClothTorso()
    {
    }

    /// <summary>
    /// Reads the same five columns as the legs and accessory types, without calling a base fill.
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

    public static int tablePage { get { return 1; } }

    public static string path { get { return "Assets/Database/Clothes/Items/Torsos"; } }
    public static string listPath { get { return "Assets/Database/Clothes/TorsosList.asset"; } }
}
