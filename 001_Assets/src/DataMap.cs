/*
 * Describes one map loaded from a table row: scene, music, fog, rewards, drop chances and a
 * repeating availability schedule. FillFromTable copies the columns and turns the Enabled text
 * into enabledTime and periodTime in seconds. For special maps, Override may later replace that
 * text with the shop config's value. The enabled property and the time-left methods measure time
 * since the profile's first startup and reduce it modulo periodTime, so each profile runs its own
 * cycle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class DataMap : Data
{
	private const string baseName = "Maps";
	private const string basePath = "Assets/Database/Maps/";

	public string name;
	public string scene;
	public string mapMusic;
	public string tag;
	public string battleMusic;
	public string battleLocation;
	public string description;
	public string meshInGlobalMap;
	public Products[] products;
	public float[] dropChances;
	public int captureOrder;
	public Money reward;
	public bool fogEnable;
	public Color fogColor;
	public float fogStart;
	public float fogEnd;
	public string[] specialTags;
	public bool special;
	public bool specialWeekly;
	public bool specialEnhance;
	public bool specialEvo;
	public SpecialMapTypes specialType;
	public MapShopItem shopItem;
	public int enabledTime;
	public int periodTime;
	public DataGangsterColor color;
	public string strEnabled;
	public List<DataBuilding> buildings = new List<DataBuilding>();

	public static string tableName
	{
		get { return "Maps.xls"; }
	}

	public static int tablePage
	{
		get { return 0; }
	}

	public static string path
	{
		get { return "Assets/Database/Maps/Items"; }
	}

	public static string listPath
	{
		get { return "Assets/Database/Maps/MapsList.asset"; }
	}

	public bool GetEnabledByTime(TimeSpan time)
	{
		return GetEnableTimeLeft(time) >= 0;
	}

	/// <summary>
	/// Returns the seconds of availability left as a positive value, or minus the seconds until
	/// availability starts. The enabled window is the last enabledTime seconds of each period. With
	/// enabledTime 600 and periodTime 3600, a time of 3300s gives 300 left. A time of 1000s gives
	/// 600+1000-3600 = -2000, since the window opens at 3000s. Equal times mean always enabled and
	/// return 0; enabledTime 0 means never enabled and returns -1.
	/// </summary>
	public int GetEnableTimeLeft(TimeSpan time)
	{
		if (periodTime == enabledTime)
			return 0;
		if (enabledTime == 0)
			return -1;

		int seconds = (int)time.TotalSeconds;
		// periodTime is the divisor here and is reached only when it differs from enabledTime, so
		// it must be non-zero then.
		seconds %= periodTime;
		return periodTime - seconds <= enabledTime ? periodTime - seconds : enabledTime + seconds - periodTime;
	}

	public int GetDisableTimeLeft(TimeSpan time)
	{
		return -GetEnableTimeLeft(time);
	}

	public bool enabled
	{
		get
		{
			if (periodTime == enabledTime)
				return true;
			if (enabledTime == 0)
				return false;
			TimeSpan sinceFirstStartup = Utils.GetCurTime() - GameManager.instance.profile.firstStartupTime;
			return GetEnabledByTime(sinceFirstStartup);
		}
	}

	public TimeSpan GetTimeLeft()
	{
		DateTime now = Utils.GetCurTime();
		TimeSpan sinceFirstStartup = now - GameManager.instance.profile.firstStartupTime;
		// A negative schedule value (map disabled) becomes a negative TimeSpan, so any larger
		// override from the shop item replaces it.
		TimeSpan timeLeft = TimeSpan.FromSeconds(GetEnableTimeLeft(sinceFirstStartup));
		if (shopItem != null)
		{
			TimeSpan overrideTimeLeft = shopItem.GetOverrideTimeLeft(now);
			if (overrideTimeLeft > timeLeft)
				timeLeft = overrideTimeLeft;
		}
		return timeLeft;
	}

	private void SetEnabled(string str)
	{
		// Accepted forms are "true" (always on), "false" (never on) or minutes as
		// "enabled\period"; for example "10\60" gives 600 and 3600 seconds.
		if (str.Equals("true"))
		{
			enabledTime = 3600;
			periodTime = 3600;
		}
		else if (str.Equals("false"))
		{
			enabledTime = 0;
			periodTime = 3600;
		}
		else
		{
			string[] parts = str.Split('\\');
			enabledTime = int.Parse(parts[0]) * 60;
			periodTime = int.Parse(parts[1]) * 60;
		}
	}

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		name = table.GetValue("Name(locale_uid)");
		scene = table.GetValue("Scene");
		meshInGlobalMap = table.GetValue("MeshInGlobalMap");
		mapMusic = table.GetValue("MapMusic");
		battleMusic = table.GetValue("BattleMusic");
		battleLocation = table.GetValue("BattleLocation");
		tag = table.GetValue("Tag");
		special = tag.Contains("special");
		specialWeekly = tag.Equals("special_weekly");
		specialEnhance = tag.Equals("special_enhance");
		specialEvo = tag.Equals("special_evo");
		// A tag containing "special" must match a SpecialMapTypes member by its uppercase name, or
		// Enum.Parse throws; other maps get -1.
		specialType = special ? (SpecialMapTypes)Enum.Parse(typeof(SpecialMapTypes), tag.ToUpper()) : (SpecialMapTypes)(-1);
		description = table.GetValue("Description(locale_uid)");
		captureOrder = table.GetIntValue("CaptureOrder");
		reward = new Money(table.GetValue("Reward"));
		fogEnable = !string.IsNullOrEmpty(table.GetValue("FogColor"));
		fogColor = Utils.StringToColor(table.GetValue("FogColor"));
		fogStart = table.GetFloatValue("FogStart");
		fogEnd = table.GetFloatValue("FogEnd");
		color = this.FindItem<DataGangsterColor>(table.GetValue("ClanColor"));
		string tags = table.GetValue("SpecialTags");
		specialTags = tags.Split(';');
		strEnabled = table.GetValue("Enabled");
		SetEnabled(strEnabled);

		// Drop chances are floats separated by single spaces and parsed in invariant culture, so
		// "0.5 0.25" gives [0.5, 0.25]. An empty cell splits to one empty string and yields an
		// empty array.
		string[] chances = table.GetValue("DropChances").Split(' ');
		if (chances.Length > 0 && chances[0].Length > 0)
		{
			dropChances = new float[chances.Length];
			for (int i = 0; i < chances.Length; i++)
				dropChances[i] = float.Parse(chances[i], CultureInfo.InvariantCulture);
		}
		else
		{
			dropChances = new float[0];
		}
		return true;
	}

	public override void Override()
	{
		// Only special maps are affected; without a matching MapShopItem, the table's own Enabled
		// text is applied again.
		if (special)
		{
			ShopConfig shopConfig = GameManager.instance.GetShopConfig();
			MapShopItem mapItem = shopConfig.items.Find(x => x.id.Equals(id)) as MapShopItem;
			string enabledValue = strEnabled;
			if (mapItem != null)
			{
				shopItem = mapItem;
				enabledValue = mapItem.enabled;
			}
			SetEnabled(enabledValue);
		}
	}
}
