using System.Xml.Serialization;

[XmlType("buildingItem")]
public class BuildingShopItem : ShopConfigItem
{
	[XmlAttribute("captureOrder")]
	public int captureOrder;

	[XmlAttribute("parameters")]
	public string parameters;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		BuildingShopItem item = dest as BuildingShopItem;
		item.captureOrder = captureOrder;
		if (!string.IsNullOrEmpty(parameters))
			item.parameters = parameters;
	}

	public override ShopConfigItem Clone()
	{
		BuildingShopItem item = new BuildingShopItem();
		Override(item);
		return item;
	}
}
