/*
 * Holds a band color row: cloth, card and map colors converted from text, five integer values
 * named after colors, a clan icon index and name, and a name color string. LoadIcon loads the clan
 * icon texture from the Icons/Clans resources folder.
 */
using UnityEngine;

public class DataGangsterColor : DataItem
{
    public Color clothColor;

    public Color cardColor;

    public Color mapColor;

    public int clanIconIndex;

    public int red;

    public int blue;

    public int green;

    public int yellow;

    public int purple;

    public string clanIcon;

    public string nameColor;

    /// <summary>
    /// A rect in 0 to 1 units, inset by 0.001 on each side.
    /// </summary>
    public static Rect RECT_ICON = new Rect(0.001f, 0.001f, 0.998f, 0.998f);

    public static string tableName { get { return "Colors.xls"; } }
    public static int tablePage { get { return 0; } }

    protected override bool FillFromTable(Table table)
    {
        // base.FillFromTable sets id and name before the color columns are read.
        base.FillFromTable(table);
        clothColor = Utils.StringToColor(table.GetValue("Cloth Color"));
        cardColor = Utils.StringToColor(table.GetValue("CardColor"));
        mapColor = Utils.StringToColor(table.GetValue("MapColor"));
        clanIconIndex = table.GetIntValue("ClanIconIndex");
        red = table.GetIntValue("Red");
        blue = table.GetIntValue("Blue");
        green = table.GetIntValue("Green");
        yellow = table.GetIntValue("Yellow");
        purple = table.GetIntValue("Purple");
        clanIcon = table.GetValue("ClanIcon");
        nameColor = table.GetValue("NameColor");
        return true;
    }

    public override Texture2D LoadIcon()
    {
        return Resources.Load(string.Format("Icons/Clans/{0}", clanIcon)) as Texture2D;
    }
}
