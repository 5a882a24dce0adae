/*
 * Holds a gangster card row: type and rarity, per-role health and damage, abilities, evolution
 * links, prices, equipment and icon. FillFromTable reads the row and looks up referenced colors,
 * abilities, type and rarity coefficients and equipment in the database. Evolution links are kept
 * as text until PostFillFromTable resolves them. The icon loaders build Resources paths, and the
 * rarity string methods render rarity as repeated characters.
 */
using System;
using UnityEngine;

public class DataGangster : DataItem
{
    public const int PC = 0;

    public const int NPC = 1;

    public const int BOSS = 2;

    /// <summary>
    /// Length of the health and damage arrays, which are indexed by PC, NPC and BOSS.
    /// </summary>
    public const int ROLES_COUNT = 3;

    private const string baseName = "Gangsters";

    private const string basePath = "Assets/Database/Gangsters/";

    public DataGangsterColor color;

    public string typeName;

    public bool isEvoMaterial;

    public bool isEnhMaterial;

    public string fractionName;

    public int counter;

    #region Rarity

    public int rarity;

    public int rarityMax;
    

    public float dmgTypeRatingCoef;

    public float hpTypeRatingCoef;

    #endregion

    #region RoleProgress

    public float dmgDGCoef;

    public float hpDGCoef;

    #endregion

    #region Position

    /// <summary>
    /// Health per role: [PC] from Health, [NPC] from HealthNPC, [BOSS] from HealthBoss.
    /// </summary>
    public float[] health = new float[ROLES_COUNT];

    public float[] damage = new float[ROLES_COUNT];

    #endregion

    #region AbilityCoefs
    public DataRarityCoef dataRarity;

    public DataTypeCoef dataType;
    #endregion
    #region AbilityStats
    public float accuracy;
    public float critical;
    public float dodge;
    #endregion
    #region Abilities

    public DataAction abilityActive;

    public DataAction abilityPassive;

    #endregion

    public int abilityLevelMax;

    public int levelMax;

    public int feedXP;

    public DataGangster[] evolveRequires;

    public DataGangster evolveResult;

    public Money evolvePrice;

    public Money sellPrice;

    public Money trainPrice;

    public DataWeapon weapon;

    public Equipment equipment;

    public string icon;

    public int cost;

    public string description;

    public int showIcon;
    public float skillLevelUpgradeChance;

    /// <summary>
    /// Rects in 0 to 1 units, each slightly inset from the full area.
    /// </summary>
    public static Rect RECT_ICON = new Rect(0.005f, 0.02f, 0.99f, 0.96f);

    public static Rect RECT_ICON_BIG = new Rect(0.005f, 0.005f, 0.99f, 0.99f);

    public static string tableName { get { return "Gangsters.xls"; } }
    public static int tablePage { get { return 0; } }

    public override Texture2D LoadIcon()
    {
            // The folder name comes from QualityManager, while LoadEmptyIcon uses the plain
            // Gangsters folder.
            return Resources.Load(string.Format("Icons/{0}/{1}", QualityManager.GetFolderName(baseName), icon)) as Texture2D;
    }

    public static Texture2D LoadEmptyIcon()
    {
        return Resources.Load(string.Format("Icons/{0}/EmptySlot", baseName)) as Texture2D;
    }

    public override Texture2D LoadBigIcon()
    {
        return Resources.Load(string.Format("Icons/{0}/Big/{1}", QualityManager.GetFolderName(baseName), icon)) as Texture2D;
    }

    public Texture2D LoadBackIcon()
    {
        // Evolution-material cards use a separate back texture.
        return Resources.Load(string.Format("Icons/GangsterBacks/{0}", isEvoMaterial ? "BigCardEvoBack" : "BigCardBack")) as Texture2D;
    }

    /// <summary>
    /// Raw evolution text from the row, held only between FillFromTable and PostFillFromTable.
    /// </summary>
    private string _evolveRequires;

    private string _evolveResult;

    /// <summary>
    /// Returns the first space-separated token minus one, or 1 when that token is empty; "3 5"
    /// gives 2.
    /// </summary>
    private int ProgressionParse(Table table, string fieldName)
    {
        string[] data = table.GetValue(fieldName).Split(' ');
        string datum = data.Length > 0 ? data[0] : null;
        return string.IsNullOrEmpty(datum) ? 1 : int.Parse(datum) - 1;
    }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        color = FindItem<DataGangsterColor>(table.GetValue("Color"));
        typeName = table.GetValue("Type");
        // Material flags come from exact matches on the Type text.
        isEvoMaterial = typeName == "TypeEvoMaterial";
        isEnhMaterial = typeName == "TypeEnhMaterial";
        fractionName = table.GetValue("Fraction");
        counter = table.GetIntValue("Counter");
        rarity = table.GetIntValue("Rarity");
        rarityMax = table.GetIntValue("RarityMax");

        health[PC] = table.GetFloatValue("Health");
        health[NPC] = table.GetFloatValue("HealthNPC");
        health[BOSS] = table.GetFloatValue("HealthBoss");
        damage[PC] = table.GetFloatValue("Damage");
        damage[NPC] = table.GetFloatValue("DamageNPC");
        damage[BOSS] = table.GetFloatValue("DamageBoss");

        abilityActive = FindItem<DataAction>(table.GetValue("AbilityActive"));
        abilityPassive = FindItem<DataAction>(table.GetValue("AbilityPassive"));
        abilityLevelMax = table.GetIntValue("AbilityLevelMax");

        levelMax = table.GetIntValue("MaxLevel");
        feedXP = table.GetIntValue("FeedXP");
        _evolveRequires = table.GetValue("EvoRequires");
        _evolveResult = table.GetValue("EvoResult");
        evolvePrice = new Money(table.GetValue("EvoPrice"));
        sellPrice = new Money(table.GetValue("SellPrice"));
        trainPrice = new Money(table.GetValue("TrainPrice"));
        icon = table.GetValue("Icon");

        dataType = FindItem<DataTypeCoef>(typeName);
        // Both rating coefficients start at zero and gain the type's factors here and the rarity's
        // below; a missing coefficient row adds 0.
        dmgTypeRatingCoef += dataType == null ? 0 : dataType.atkX;
        hpTypeRatingCoef += dataType == null ? 0 : dataType.hpX;

        dmgDGCoef = dataType == null ? 0 : dataType.atkDG;
        hpDGCoef = dataType == null ? 0 : dataType.hpDG;

        // Rarity coefficients are stored under ids like "RarityCoef3" for rarity 3.
        dataRarity = FindItem<DataRarityCoef>("RarityCoef" + rarity);
        dmgTypeRatingCoef += dataRarity == null ? 0 : dataRarity.atkX;
        hpTypeRatingCoef += dataRarity == null ? 0 : dataRarity.hpX;

        // A fresh Equipment is built on each fill, then filled from five space-separated columns.
        equipment = new Equipment();
        AddEquipItem<DataClothTorso>(table, DataClothTorso.path, "Torso");
        AddEquipItem<DataClothLegs>(table, DataClothLegs.path, "Legs");
        AddEquipItem<DataClothSkeleton>(table, DataClothSkeleton.path, "Skeleton");
        AddEquipItem<DataWeapon>(table, DataWeapon.path, "weapon");
        AddEquipItem<DataClothAccessory>(table, DataClothAccessory.path, "Hat&Accessories");

        cost = table.GetIntValue("Cost");

        description = table.GetValue("Description(locale_uid)");

        showIcon = table.GetIntValue("ShowIcon");
        skillLevelUpgradeChance = table.GetFloatValue("SkillLevelUpgradeChance");
        return true;
    }
    
    public override void PostFillFromTable()
    {
        // Resolves the evolution text against the database, then drops the raw text.
        evolveRequires = DataSplitter<DataGangster>(_evolveRequires, ' ');
        evolveResult = FindItem<DataGangster>(_evolveResult);
        _evolveRequires = null;
        _evolveResult = null;
    }

    private void AddEquipItem<T>(Table table, string path, string fieldName) where T : DataEquippable
    {
        // Each token, as in "T1 T2", is looked up and passed to equipment.AddItem, including null
        // results for missing ids; an empty or null cell adds nothing.
        string data = table.GetValue(fieldName);
        if (data != null && data.Length > 0)
        {
            string[] values = data.Split(' ');

            foreach (string value in values)
            {
                equipment.AddItem(FindItem<T>(value));
            }
        }
    }

    public string GetCurRarityStringWithEmpty()
    {
        string s = GetCurRarityString();

        // Adds one more character for each step from rarity up to rarityMax; rarity 2 of 5 gives 2
        // + 3 = 5 characters.
        for (int i = rarity; i < rarityMax; ++i)
        {
            s += 'Ѣ';
        }

        return s;
    }

    public string GetCurRarityString()
    {
        string s = string.Empty;

        // One character per rarity point, so rarity 0 gives an empty string.
        for (int i = 0; i < rarity; ++i)
        {
            s += 'ѡ';
        }

        return s;
    }

    public DataGangster Clone()
    {
        // Shallow copy: health, damage, equipment and other references are shared with the
        // original.
        return (DataGangster)MemberwiseClone();
    }
}
