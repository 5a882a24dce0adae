/*
 * A hint row with one localized text key, read from the Text(locale_uid) column on page 0 of
 * Hints.xls after the base fill sets the id.
 */
using System;
using UnityEngine;

[Serializable]
public class DataHint : Data
{
    private const string baseName = "Hints";
    private const string basePath = "Assets/Database/Hints/";
    public string text;

    public static string tableName { get { return "Hints.xls"; } }
    public static int tablePage { get { return 0; } }

    public static string path { get { return "Assets/Database/Hints/Items"; } }
    public static string listPath { get { return "Assets/Database/Hints/HintsList.asset"; } }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        text = table.GetValue("Text(locale_uid)");

        return true;
    }
}
