using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("shopConfig")]
public class ShopConfig
{
	[XmlArray("items")]
	[XmlArrayItem("item", typeof(ShopConfigItem))]
	[XmlArrayItem("currencyItem", typeof(CurrencyShopItem))]
	[XmlArrayItem("packItem", typeof(PackShopItem))]
	[XmlArrayItem("mapItem", typeof(MapShopItem))]
	[XmlArrayItem("buildingItem", typeof(BuildingShopItem))]
	public List<ShopConfigItem> items = new List<ShopConfigItem>();

	[XmlArray("groups")]
	public List<ShopConfigGroup> groups = new List<ShopConfigGroup>();

	public ShopConfigGroup FindGroup(string id)
	{
		return groups.Find(x => x.id == id);
	}
}
