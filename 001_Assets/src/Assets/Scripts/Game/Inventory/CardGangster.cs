using System;
using UnityEngine;
using Zenmetor.Localization;

public class CardGangster : Card
{
    public enum ATTRIBUTE
    {
        NONE,
        NEW,
        FAV
    }

    public static DataGangsterLevel[] gangsterLevelTable;

    private int _level = 1;
    private float _xp;
    private int _abilityLevel = 1;
    private ATTRIBUTE _attribute = ATTRIBUTE.NONE;
    private float _healthRatio = 1;
    private float _damageRatio = 1;

    public int roleIndex = DataGangster.PC;

    public string script;

    public CardGangster()
    {
    }

    public CardGangster(Data data)
    {
        Init(data, data.id);
    }

    public new DataGangster data
    {
        get { return base.data as DataGangster; }
        set { base.data = value; }
    }

    public int level
    {
        get { return _level; }
        set { _level = value; }
    }

    public int levelIndex
    {
        get { return _level - 1; }
    }

    public float xp
    {
        get { return _xp; }
        set { _xp = value; }
    }

    public int requiredXP
    {
        get { return GetRequiredXPForLevel(levelIndex); }
    }

    public int abilityLevel
    {
        get { return _abilityLevel; }
    }

    public int abilityCooldown
    {
        get
        {
            if (data.abilityActive == null)
            {
                return 0;
            }
            int cooldown = data.abilityActive.cooldown;
            return Mathf.Max(Mathf.Min(cooldown, 1), cooldown - (_abilityLevel - 1));
        }
    }

    public float health
    {
        get { return (data.health[roleIndex] + data.hpDGCoef * levelIndex) * (1 + data.hpTypeRatingCoef) * _healthRatio; }
    }

    public float damage
    {
        get { return (data.damage[roleIndex] + data.dmgDGCoef * levelIndex) * (1 + data.dmgTypeRatingCoef) * _damageRatio; }
    }

    public int power
    {
        get { return Mathf.Max(0, Mathf.RoundToInt((health + damage) * GameManager.instance.consts.powerCoef)); }
    }

    public Money sellCost
    {
        get { return data.sellPrice * (1 + levelIndex * GameManager.instance.consts.sellCoef / 100); }
    }

    public int trainXp
    {
        get { return data.feedXP * _level; }
    }

    public ATTRIBUTE attribute
    {
        get { return _attribute; }
    }

    public override void Init(Data data, string id)
    {
        base.Init(data, id);
        _level = 1;
        _xp = 0;
        _abilityLevel = 1;
        _attribute = ATTRIBUTE.NONE;
    }

    public override bool Uniq()
    {
        return true;
    }

    public override void Save(SaveArray inventoryArray)
    {
        SaveArray saveItem = new SaveArray();
        saveItem.Add(id);
        saveItem.Add(_level);
        saveItem.Add(new SaveNumber(_xp));
        saveItem.Add(_abilityLevel);
        saveItem.Add((int)_attribute);
        inventoryArray.Add(saveItem);
    }

    public override void Load(SaveArray saveItem)
    {
        int index = 1;
        _level = GetValue(saveItem, index++, 1);
        _xp = GetValue(saveItem, index++, 0f);
        _abilityLevel = GetValue(saveItem, index++, 1);
        _attribute = (ATTRIBUTE)GetValue(saveItem, index++, (int)ATTRIBUTE.NONE);
    }

    public void SetAttribute(ATTRIBUTE attribute)
    {
        _attribute = attribute;
    }

    public bool HasLevelMax()
    {
        return _level >= data.levelMax;
    }

    public bool CantEvolveNever()
    {
        return data.evolveResult == null;
    }

    public int GetRequiredXPForLevel(int index)
    {
        if (gangsterLevelTable == null || gangsterLevelTable.Length == 0)
        {
            return 0;
        }
        int[] required = gangsterLevelTable[Mathf.Clamp(index, 0, gangsterLevelTable.Length - 1)].requiredXP;
        return required[Mathf.Clamp(data.rarity - 1, 0, required.Length - 1)];
    }

    public void AddXP(int addXp)
    {
        _xp += addXp;
        while (!HasLevelMax() && requiredXP > 0 && _xp >= requiredXP)
        {
            _xp -= requiredXP;
            _level++;
        }
        if (HasLevelMax())
        {
            _xp = requiredXP;
        }
    }

    public void AddAbilityLevel(int addLevel)
    {
        _abilityLevel = Mathf.Min(_abilityLevel + addLevel, Mathf.Max(data.abilityLevelMax, 1));
    }

    public void TuneForCombat(Table script, CombatRatio ratio)
    {
        if (ratio == null)
        {
            return;
        }
        bool boss = roleIndex == DataGangster.BOSS;
        _healthRatio = boss ? ratio.bossHealth : ratio.monstersHealth;
        _damageRatio = boss ? ratio.bossDamage : ratio.monstersDamage;
    }

    public CardGangster Clone()
    {
        return (CardGangster)MemberwiseClone();
    }

    public string GetAbilityActiveDescription()
    {
        return GetAbilityDescription(data.abilityActive);
    }

    public string GetAbilityPassiveDescription()
    {
        return GetAbilityDescription(data.abilityPassive);
    }

    private static string GetAbilityDescription(DataAction ability)
    {
        if (ability == null || string.IsNullOrEmpty(ability.description))
        {
            return string.Empty;
        }
        object[] args = new object[ability.paramArray.Length];
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = ability.paramArray[i];
        }
        return Strings.GetStringFormat(ability.description, args);
    }

    public static DataGangster CreateDefaultCard()
    {
        DataGangster result = null;
        foreach (DataGangster gangster in GameManager.instance.database.GetItemListByType<DataGangster>())
        {
            if (!gangster.isEvoMaterial && !gangster.isEnhMaterial && (result == null || gangster.rarity < result.rarity))
            {
                result = gangster;
            }
        }
        return result;
    }

    public static CardGangster CreateGangsterCard(string id)
    {
        return CreateGangsterCard(id, 1, 0, 1, DataGangster.PC);
    }

    public static CardGangster CreateGangsterCard(string id, int level)
    {
        return CreateGangsterCard(id, level, 0, 1, DataGangster.PC);
    }

    public static CardGangster CreateGangsterCard(string id, int level, int xp, int abilityLevel, int roleIndex)
    {
        DataGangster gangster = string.IsNullOrEmpty(id) ? null : GameManager.instance.database[id] as DataGangster;
        if (gangster == null)
        {
            return null;
        }
        CardGangster card = new CardGangster(gangster);
        card._level = level;
        card._xp = xp;
        card._abilityLevel = abilityLevel;
        card.roleIndex = roleIndex;
        card.amount = 1;
        return card;
    }
}
