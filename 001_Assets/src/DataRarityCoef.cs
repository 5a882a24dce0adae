/// <summary>
/// Rarity multipliers read from page 2 of Gangsters.xls: a localized name plus the attack and
/// health factors in the ATK_X and HP_X columns.
/// </summary>
public class DataRarityCoef : DataItem
{
	public float atkX;
	public float hpX;

	public static string tableName
	{
		get { return "Gangsters.xls"; }
	}

	public static int tablePage
	{
		get { return 2; }
	}

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		name = table.GetValue("Name(locale_uid)");
		atkX = table.GetFloatValue("ATK_X");
		hpX = table.GetFloatValue("HP_X");
		return true;
	}
}
