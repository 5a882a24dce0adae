using System;
using System.Xml.Serialization;

[XmlType("item")]
public class ShopConfigItem
{
	[XmlAttribute("id")]
	public string id;

	[XmlElement("overrideEnd")]
	public DateTime? overrideEnd;

	public TimeSpan GetOverrideTimeLeft(DateTime now)
	{
		return overrideEnd.HasValue && overrideEnd.Value > now ? overrideEnd.Value - now : TimeSpan.Zero;
	}

	public virtual void Override(ShopConfigItem dest)
	{
		dest.id = id;
		dest.overrideEnd = overrideEnd;
	}

	public virtual ShopConfigItem Clone()
	{
		ShopConfigItem item = new ShopConfigItem();
		Override(item);
		return item;
	}

	public virtual string GetDescription()
	{
		return "id = " + id + " overrideEnd = " + overrideEnd;
	}
}
