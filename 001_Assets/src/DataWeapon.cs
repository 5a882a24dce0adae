/*
 * Weapon data filled from weapons.xls by an explicit IFillableFromTable method. That method sets
 * id, name, icon, clip, shooting delay, reload time and asset paths, and mounts the weapon at
 * GunPose. CreateSecondary gives a copy mounted at GunPose02 for a second slot.
 */
using UnityEngine;

public class DataWeapon : DataEquippable, IFillableFromTable
{
	private const string baseName = "weapons";
	private const string basePath = "Assets/Database/weapons/";

	public int clip;
	public float shootDelay;
	public float reload;
	public string icon;
	private string _equipPlace;

	bool IFillableFromTable.FillFromTable(Table table)
	{
		id = table.GetValue("UID");
		name = table.GetValue("name(locale)");
		icon = table.GetValue("Icon");
		clip = table.GetIntValue("clip");
		shootDelay = table.GetFloatValue("shoot delay");
		reload = table.GetFloatValue("reload");
		assetPath = table.GetValue("asset");
		assetMaterialPath = table.GetValue("Material Asset");
		_equipPlace = "GunPose";
		return true;
	}

	public static string tableName
	{
		get { return "weapons.xls"; }
	}

	public static int tablePage
	{
		get { return 0; }
	}

	public static string path
	{
		get { return "Assets/Database/weapons/Items"; }
	}

	public static string listPath
	{
		get { return "Assets/Database/weapons/weaponsList.asset"; }
	}

	public override string equipPlace
	{
		get { return _equipPlace; }
	}

	public override Texture2D LoadIcon()
	{
		return Resources.Load(string.Format("Icons/{0}/{1}", baseName, icon)) as Texture2D;
	}

	public DataWeapon CreateSecondary()
	{
		// MemberwiseClone is shallow, so reference fields are shared with the original; only the
		// mount point changes.
		DataWeapon secondary = (DataWeapon)MemberwiseClone();
		secondary._equipPlace = "GunPose02";
		return secondary;
	}
}
