/*
 * Describes a district building: its map, capture order, combat list and band color. Filling a row
 * links the building into its map's building list and resolves combats from the space-separated
 * Parameters text. Override may later replace the capture order and parameters from the shop
 * config and rebuild the combats from them.
 */
using System;

public class DataBuilding : DataItem, IFillableFromTable
{
    private const string baseName = "Districts";

    public const string basePath = "Assets/Database/Districts/";

    public DataMap map;

    public string geometry;

    public string type;

    public string parameters;

    public string description;

    public int captureOrder;

    public int fightsForCapture;

    public DataCombat[] combats;

    public DataGangsterColor bandColor;

    public string info;

    /// <summary>
    /// Re-implementing the interface routes table filling here; base.FillFromTable still sets id
    /// and name first.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        base.FillFromTable(table);

        map = FindItem<DataMap>(table.GetValue("Map"), baseName);
        if (map != null)
        {
            // Each fill appends this building to the map's building list.
            map.buildings.Add(this);
        }
        type = table.GetValue("Type");
        geometry = table.GetValue("Geometry");
        parameters = table.GetValue("Parameters");
        description = table.GetValue("Description(locale)");
        captureOrder = table.GetIntValue("CaptureOrder");
        fightsForCapture = table.GetIntValue("FightsForCapture");
        bandColor = FindItem<DataGangsterColor>(table.GetValue("BandColor"));
        info = table.GetValue("Info(locale_uid)");

        // For example, Parameters "C1 C2" gives two entries, each looked up by id in the database.
        combats = DataSplitter<DataCombat>(parameters, ' ');

        return true;
    }

    public static string tableName { get { return "Districts.xls"; } }

    public static string path { get { return "Assets/Database/Districts"; } }

    public override void Override()
    {
        ShopConfig config = GameManager.instance.GetShopConfig();
        ShopConfigItem item = config.items.Find(x => x.id.Equals(id));
        // When no shop item matches, Find returns null, the is test fails and the table values
        // stay.
        if (item is BuildingShopItem)
        {
            captureOrder = (item as BuildingShopItem).captureOrder;
            parameters = (item as BuildingShopItem).parameters;
            // Combats are rebuilt so they match the replaced parameters.
            combats = DataSplitter<DataCombat>(parameters, ' ');
        }
        
    }
}
