/// <summary>
/// Declares that pack chain records come from page 7 of Packs.xls; it adds no fields.
/// </summary>
public class DataPackChain : Data, IFillableFromTable
{
	private const string baseName = "Packs";
	private const string basePath = "Assets/Database/Packs/";

	public static string tableName
	{
		get { return "Packs.xls"; }
	}

	public static int tablePage
	{
		get { return 7; }
	}
}
