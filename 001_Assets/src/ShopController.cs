using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class ShopController
{
	private const string CONFIG_RESOURCE = "ShopConfig";

	private ShopConfig _source;
	private ShopConfig _shopConfig;

	public ShopConfig shopConfig
	{
		get { return _shopConfig; }
	}

	public ShopController()
	{
		TextAsset asset = Resources.Load(CONFIG_RESOURCE) as TextAsset;
		using (StringReader reader = new StringReader(asset.text))
		{
			_source = (ShopConfig)new XmlSerializer(typeof(ShopConfig)).Deserialize(reader);
		}
		Override();
	}

	public void Override()
	{
		DateTime now = Utils.GetCurTime();
		ShopConfig config = new ShopConfig();
		foreach (ShopConfigItem item in _source.items)
		{
			ShopConfigItem target = config.items.Find(x => x.id == item.id);
			if (item.overrideEnd.HasValue && item.GetOverrideTimeLeft(now) <= TimeSpan.Zero)
			{
				continue;
			}
			if (target == null)
			{
				config.items.Add(item.Clone());
			}
			else if (item.overrideEnd.HasValue && target.GetType() == item.GetType())
			{
				item.Override(target);
			}
		}
		foreach (ShopConfigGroup group in _source.groups)
		{
			if (group.itemRefs != null)
			{
				foreach (ShopConfigGroup.Reference reference in group.itemRefs)
				{
					reference.item = config.items.Find(x => x.id == reference.itemId);
				}
			}
			config.groups.Add(group);
		}
		_shopConfig = config;
	}
}
