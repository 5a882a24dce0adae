/*
 * Holds a category row from page 2 of Packs.xls: name, color, level and abbreviation, filled
 * through the interface implementation after the base sets the id.
 */
using System;
using UnityEngine;

[ Serializable ]
public class DataCategory : Data, IFillableFromTable
{
    private const string baseName = "Categories";
    private const string basePath = "Assets/Database/Categories/";

    public string name;
    public Color color;
    public int level;
    public string abbreviation;

    #region inplementation

    bool IFillableFromTable.FillFromTable(Table table)
    {
        base.FillFromTable(table);

        name = table.GetValue("Name(locale)");
        color = Utils.StringToColor(table.GetValue("Color"));
        // int.Parse throws when the Level cell is empty or not a whole number.
        level = int.Parse(table.GetValue("Level"));
        abbreviation = table.GetValue("Abbreviation(locale)");

        return true;
    }

    #endregion

    public static string tableName { get { return "Packs.xls"; } }
    public static int tablePage { get { return 2; } }

    public static string path { get { return "Assets/Database/Categories/Items"; } }
    public static string listPath { get { return "Assets/Database/Categories/CategoriesList.asset"; } }

    public const string ELITE = "ELITE";
}
