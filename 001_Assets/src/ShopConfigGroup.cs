using System.Xml.Serialization;

[XmlType("group")]
public class ShopConfigGroup
{
	public class Reference
	{
		[XmlAttribute("id")]
		public string itemId;

		[XmlIgnore]
		public ShopConfigItem item;
	}

	[XmlAttribute("id")]
	public string id;

	[XmlArray("items")]
	[XmlArrayItem("ref")]
	public Reference[] itemRefs;
}
