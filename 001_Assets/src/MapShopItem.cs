/*
 * Shop config entry for a map, XML-serialized as mapItem with an enabled attribute that defaults
 * to "false". Override copies that value onto another MapShopItem.
 */
using System.Xml.Serialization;

[XmlType("mapItem")]
public class MapShopItem : ShopConfigItem
{
	[XmlAttribute("enabled")]
	public string enabled;

	public MapShopItem()
	{
		enabled = "false";
	}

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		MapShopItem mapItem = dest as MapShopItem;
		mapItem.enabled = enabled;
	}

	public override ShopConfigItem Clone()
	{
		MapShopItem clone = new MapShopItem();
		Override(clone);
		return clone;
	}
}
