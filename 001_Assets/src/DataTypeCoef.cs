/// <summary>
/// Type coefficients from page 1 of Gangsters.xls. Besides the name and the ATK_X/HP_X factors, it
/// loads a second attack and health pair from the ATK_DG and HP_DG columns.
/// </summary>
public class DataTypeCoef : DataItem
{
	public float atkX;
	public float hpX;
	public float atkDG;
	public float hpDG;

	public static string tableName
	{
		get { return "Gangsters.xls"; }
	}

	public static int tablePage
	{
		get { return 1; }
	}

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		name = table.GetValue("Name(locale_uid)");
		atkX = table.GetFloatValue("ATK_X");
		hpX = table.GetFloatValue("HP_X");
		atkDG = table.GetFloatValue("ATK_DG");
		hpDG = table.GetFloatValue("HP_DG");
		return true;
	}
}
