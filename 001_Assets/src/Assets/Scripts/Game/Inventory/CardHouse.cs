using UnityEngine;

public class CardHouse : Card
{
    public enum STATUS
    {
        LOCKED,
        UNLOCKED,
        DONE
    }

    private STATUS _status = STATUS.LOCKED;
    private int _progress;

    public new DataBuilding data
    {
        get { return base.data as DataBuilding; }
        set { base.data = value; }
    }

    public STATUS status
    {
        get
        {
            StatusChanged();
            return _status;
        }
    }

    public int fightsForCapture
    {
        get { return Mathf.Max(1, data.fightsForCapture); }
    }

    public override void Save(SaveArray inventoryArray)
    {
        SaveArray saveItem = new SaveArray();
        saveItem.Add(id);
        saveItem.Add(_progress);
        saveItem.Add((int)_status);
        inventoryArray.Add(saveItem);
    }

    public override void Load(SaveArray saveItem)
    {
        _progress = GetValue(saveItem, 1, 0);
        _status = (STATUS)GetValue(saveItem, 2, (int)STATUS.LOCKED);
    }

    public override bool StatusChanged()
    {
        STATUS old = _status;
        if (_progress >= fightsForCapture)
        {
            _status = STATUS.DONE;
        }
        else if (_status != STATUS.UNLOCKED)
        {
            _status = IsPreviousCaptured() ? STATUS.UNLOCKED : STATUS.LOCKED;
        }
        return old != _status;
    }

    public void SetStatus(STATUS status)
    {
        _status = status;
        if (status == STATUS.DONE)
        {
            _progress = Mathf.Max(_progress, fightsForCapture);
        }
    }

    public void SetProgress(int progress)
    {
        _progress = progress;
        StatusChanged();
    }

    public DataCombat GetCurrentCombat()
    {
        if (data.combats == null || data.combats.Length == 0)
        {
            return null;
        }
        return data.combats[0];
    }

    public int GetRequiredEnergy()
    {
        DataCombat combat = GetCurrentCombat();
        return combat == null ? 0 : combat.energy;
    }

    public int GetLBPoints()
    {
        DataCombat combat = GetCurrentCombat();
        if (combat == null)
        {
            return 0;
        }
        DataConsts consts = GameManager.instance.consts;
        float modifier = consts.lbpMissionModifierRegular;
        if (data.map != null && data.map.special)
        {
            modifier = consts.lbpMissionModifierSpecial;
        }
        else if (!string.IsNullOrEmpty(combat.enemyBoss))
        {
            modifier = consts.lbpMissionModifierBoss;
        }
        return Mathf.RoundToInt(combat.rewardXP * modifier * (1 + consts.lbpDistrictOrderModifier * data.captureOrder));
    }

    private bool IsPreviousCaptured()
    {
        if (data.map == null)
        {
            return true;
        }
        foreach (DataBuilding building in data.map.buildings)
        {
            if (building.captureOrder < data.captureOrder)
            {
                CardHouse house = GameManager.instance.profile.houseProgression[building.id];
                if (house != null && house.status != STATUS.DONE)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
