using System;
using System.Collections.Generic;
using System.Globalization;

public class DailyBonus
{
    private const string DATE_FORMAT = "yyyy-MM-dd";

    private List<DataDailyBonus> _contBonuses;
    private List<DataDailyBonus> _comulBonuses;

    public DailyBonus()
    {
        _contBonuses = LoadTable(DataDailyBonus.tablePageCont);
        _comulBonuses = LoadTable(DataDailyBonus.tablePageComul);
    }

    private static List<DataDailyBonus> LoadTable(int page)
    {
        List<DataDailyBonus> result = new List<DataDailyBonus>();
        Table table = GameManager.instance.config.FindTable(DataDailyBonus.tableName, page);
        if (table != null)
        {
            for (int i = 1; i <= table.GetSignificantRowsNumber(); i++)
            {
                DataDailyBonus bonus = new DataDailyBonus();
                ((IFillableFromTable)bonus).FillFromTable(table.FindRow(i));
                result.Add(bonus);
            }
        }
        result.Sort(delegate(DataDailyBonus a, DataDailyBonus b) { return a.days.CompareTo(b.days); });
        return result;
    }

    private static PlayerProfile profile
    {
        get { return GameManager.instance.profile; }
    }

    private static bool IsServerTimeReady()
    {
        return GameSpyObject.Instance != null && GameSpyObject.Instance.GSTime.IsTimeReady();
    }

    private static DateTime Today()
    {
        return Utils.GetCurTime().Date;
    }

    private static DateTime ParseDate(string date)
    {
        DateTime result;
        if (string.IsNullOrEmpty(date) || !DateTime.TryParseExact(date, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
        {
            return DateTime.MinValue;
        }
        return result;
    }

    private static bool IsDue(string lastDate)
    {
        return IsServerTimeReady() && ParseDate(lastDate) < Today();
    }

    private static Money FindBonus(List<DataDailyBonus> bonuses, int day, bool exactDay)
    {
        DataDailyBonus found = null;
        foreach (DataDailyBonus bonus in bonuses)
        {
            if (bonus.days == day || (!exactDay && bonus.days < day))
            {
                found = bonus;
            }
        }
        return found != null ? new Money(found.sc_bonus, found.hc_bonus, found.sp_bonus) : null;
    }

    public bool NeedToAwardContDailyBonus()
    {
        return profile != null && IsDue(profile.LastContLoginDate);
    }

    public bool NeedToAwardComulDailyBonus()
    {
        return profile != null && IsDue(profile.LastComulLoginDate);
    }

    public int GetContDailyBonusDay()
    {
        if (!NeedToAwardContDailyBonus())
        {
            return profile.LastContLoginDays;
        }
        bool continued = ParseDate(profile.LastContLoginDate) == Today().AddDays(-1);
        return continued ? profile.LastContLoginDays + 1 : 1;
    }

    public Money GetContDailyBonus()
    {
        return NeedToAwardContDailyBonus() ? FindBonus(_contBonuses, GetContDailyBonusDay(), false) : null;
    }

    public int GetComulDailyBonusDay()
    {
        return NeedToAwardComulDailyBonus() ? profile.LastComulLoginDays + 1 : profile.LastComulLoginDays;
    }

    public Money GetComulDailyBonus()
    {
        return NeedToAwardComulDailyBonus() ? FindBonus(_comulBonuses, GetComulDailyBonusDay(), true) : null;
    }

    public void ApplyDailyBonus()
    {
        bool contDue = NeedToAwardContDailyBonus();
        bool comulDue = NeedToAwardComulDailyBonus();
        if (!contDue && !comulDue)
        {
            return;
        }

        int contDay = GetContDailyBonusDay();
        int comulDay = GetComulDailyBonusDay();
        Money total = new Money();
        Money contBonus = GetContDailyBonus();
        Money comulBonus = GetComulDailyBonus();
        if (contBonus != null)
        {
            total = total + contBonus;
        }
        if (comulBonus != null)
        {
            total = total + comulBonus;
        }

        string today = Today().ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
        if (contDue)
        {
            profile.LastContLoginDate = today;
            profile.LastContLoginDays = contDay;
        }
        if (comulDue)
        {
            profile.LastComulLoginDate = today;
            profile.LastComulLoginDays = comulDay;
        }

        if (total.sum != 0)
        {
            profile.AddMoney(total, GWalletTransaction.CREDIT_IN_GAME_AWARD, "DailyBonus: day " + contDay + ", total " + comulDay);
            GameAnalytics.DailyBonus(total, contDay, comulDay, profile.level);
        }
        GameManager.instance.SaveProgressImmediately();
    }
}
