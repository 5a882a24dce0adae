/*
 * Daily bonus row giving a day count and HC, SC and SP amounts; the table's two pages are exposed
 * by separate page properties.
 */
using UnityEngine;

public class DataDailyBonus : IFillableFromTable
{
    public int days;
    public int hc_bonus;
    public int sc_bonus;
    public int sp_bonus;

    bool IFillableFromTable.FillFromTable(Table table)
    {
        // TryParse sets a field to 0 when its cell is missing or not a number, and the fill still
        // reports success.
        int.TryParse(table.GetValue("Days"), out this.days);
        int.TryParse(table.GetValue("HC"), out this.hc_bonus);
        int.TryParse(table.GetValue("SC"), out this.sc_bonus);
        int.TryParse(table.GetValue("SP"), out this.sp_bonus);
        return true;
    }

    public static string tableName { get { return "dailybonus.xls"; } }
    public static int tablePageCont { get { return 1;} }
    public static int tablePageComul { get { return 0; } }
}
