/// <summary>
/// Skeleton clothing item from page 4 of the clothes table, keeping the empty equipPlace default.
/// </summary>
public class DataClothSkeleton : DataEquippable, IFillableFromTable
{
    private const string baseName = "Skeletons";

    /// <summary>
    /// No Color column is read, so color keeps its default value.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        id = table.GetValue("UID");
        name = table.GetValue("Name(locale)");
        assetPath = table.GetValue("Asset");
        assetMaterialPath = table.GetValue("Material Asset");
        return true;
    }

    public static int tablePage { get { return 4; } }

    public static string path { get { return "Assets/Database/Clothes/Items/Skeletons"; } }
    public static string listPath { get { return "Assets/Database/Clothes/SkeletonsList.asset"; } }
}
