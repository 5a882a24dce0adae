/*
 * Shop item read from XML as packItem, which adds price, currency and maxPurchases attributes. A
 * value of -1 or an empty currency means the field is not set. Override copies only the set values
 * onto another PackShopItem after the base fields, and Clone applies this item's set values onto a
 * fresh default instance.
 */
using System.Xml.Serialization;

[XmlTypeAttribute(TypeName="packItem")]
public class PackShopItem : ShopConfigItem
{
	[XmlAttribute("price")]
	public int price;
	
	[XmlAttribute("currency")]
	public string currency;
	
	[XmlAttribute("maxPurchases")]
	public int maxPurchases;
	
	// Constructor
	public PackShopItem()
	{
		price = -1;
		currency = string.Empty;
		maxPurchases = -1;
	}
	
	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		
		var destClass = dest as PackShopItem;
		
		if(price != -1)
			destClass.price = price;
		if(!string.IsNullOrEmpty(currency))
			destClass.currency = string.Copy(currency);
		if(maxPurchases != -1)
			destClass.maxPurchases = maxPurchases;
	}
	
	public override ShopConfigItem Clone()
	{
		var item = new PackShopItem();
		Override(item);
		return item;
	}
	
	public override string GetDescription()
	{
		string descr = base.GetDescription();
		
		descr += " price = " + price;
		descr += " currency = " + currency;
		descr += " maxPurchases = " + maxPurchases;
		
		return descr;
	}
	
	public class Include
	{
		[XmlAttributeAttribute("name")]
		public string name;
	}
}
