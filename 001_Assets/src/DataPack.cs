/*
 * Describes a purchasable pack: cost, display data, weighted filters and a place in a purchase
 * chain. FillFromTable loads a row, and Override lets the shop config replace maxPurchases.
 * CheckMastery and CheckChain decide availability against the player profile.
 */
using UnityEngine;

public class DataPack : Data, IFillableFromTable
{
	private const string baseName = "Packs";
	private const string basePath = "Assets/Database/Packs/";

	public string name;
	public string info;
	public Money cost;
	public Color color;
	public int requiredMastery;
	public string description;
	public string requiredLevelDescription;
	public string icon;
	public Filter filterRarity;
	public Filter filterClass;
	public Filter filterColor;
	public Filter filterGangster;
	public DataPack replacePack;
	public string chain;
	public int step;
	public int maxPurchases;
	public string banner;

	public static string tableName
	{
		get { return "Packs.xls"; }
	}

	public static int tablePage
	{
		get { return 0; }
	}

	public static string path
	{
		get { return "Assets/Database/Packs/Items"; }
	}

	public static string listPath
	{
		get { return "Assets/Database/Packs/PacksList.asset"; }
	}

	public Texture2D LoadIcon()
	{
		// The folder comes from QualityManager; the as-cast yields null when nothing is found or
		// the asset is not a Texture2D.
		return Resources.Load(string.Format("Icons/{0}/{1}", QualityManager.GetFolderName(baseName), icon)) as Texture2D;
	}

	public bool CheckMastery()
	{
		// -1 accepts any mastery; otherwise the profile's packMastery must equal it exactly.
		return requiredMastery == -1 || requiredMastery == GameManager.instance.profile.packMastery;
	}

	public bool CheckChain(PackShopItem shopItem)
	{
		if (string.IsNullOrEmpty(chain))
			return true;

		PackChain packChain = GameManager.instance.profile.packProgression.GetItem(chain);
		if (packChain == null)
			return true;

		// This can reset the chain's step and count first, so the check sees the state after the
		// override and writes to profile data.
		packChain.TestNewOverride(shopItem);
		// The pack is available only as the next step with purchases left: step 2 needs chain step
		// 1 and fewer than maxPurchases purchases.
		return packChain.step == step - 1 && packChain.purchasesCount < maxPurchases;
	}

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		name = table.GetValue("Name(locale)");
		info = table.GetValue("Info(locale)");
		cost = new Money(table.GetValue("Cost"));
		color = Utils.StringToColor(table.GetValue("Color"));
		requiredMastery = table.GetIntValue("RequiredMastery");
		description = table.GetValue("Description(locale_uid)");
		requiredLevelDescription = table.GetValue("RequiredLevelDescription(locale_uid)");
		icon = table.GetValue("Icon");
		// Passing the id as warnTitle makes each Filter run its chance-sum check.
		filterRarity = new Filter(table.GetValue("FilterRarity"), id);
		filterClass = new Filter(table.GetValue("FilterClass"), id);
		filterColor = new Filter(table.GetValue("FilterColor"), id);
		filterGangster = new Filter(table.GetValue("FilterGangster"), id);
		chain = table.GetValue("ChainID");
		step = table.GetIntValue("Step");
		maxPurchases = table.GetIntValue("MaxPurchases");
		replacePack = this.FindItem<DataPack>(table.GetValue("ReplacePack"));
		banner = table.GetValue("Banner(locale_uid)");
		return true;
	}

	public override void Override()
	{
		ShopConfig shopConfig = GameManager.instance.GetShopConfig();
		PackShopItem packItem = shopConfig.items.Find(x => x.id.Equals(id)) as PackShopItem;
		// A shop value of -1 keeps the table's maxPurchases.
		if (packItem != null && packItem.maxPurchases != -1)
			maxPurchases = packItem.maxPurchases;
	}
}
