/*
 * Holds one ability row read from the Abilities table: display text, icon name, cooldown, effect
 * delay and numeric parameters. FillFromTable reads the row after the base classes set id and
 * name. The icon loaders build Resources paths from the icon name, and GetParam gives indexed
 * access to the parsed parameters.
 */
using UnityEngine;

public class DataAction : DataItem
{
    private const string baseName = "Abilities";
    private const string basePath = "Assets/Database/Abilities/";

    #region icon

    public string icon;

    #endregion

    public string description;

    public string param;

    public float[] paramArray;

    public int cooldown;

    public int effectDelay;

    public static string tableName { get { return "Abilities.xls"; } }
    public static int tablePage { get { return 0; } }

    public static string path { get { return "Assets/Database/Abilities/Items"; } }
    public static string listPath { get { return "Assets/Database/Abilities/AbilitiesList.asset"; } }

    public override Texture2D LoadIcon()
    {
        return Resources.Load(string.Format("Icons/{0}/{1}", baseName, icon)) as Texture2D;
    }

    public override Texture2D LoadBigIcon()
    {
        return Resources.Load(string.Format("Icons/{0}/Big/{1}", baseName, icon)) as Texture2D;
    }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        name = table.GetValue("Name(locale)");
        icon = table.GetValue("Icon");
        param = table.GetValue("Params");
        // The same Params column is kept twice: as raw text in param and parsed into floats here.
        paramArray = table.GetFloatArrayValue("Params");
        description = table.GetValue("Description(locale_uid)");
        cooldown = table.GetIntValue("Cooldown");
        effectDelay = table.GetIntValue("Effect delay");

        return true;
    }

    /// <summary>
    /// Indexes past the end of paramArray yield 0, so callers may ask for more parameters than a
    /// row defines.
    /// </summary>
    public float GetParam(int index)
    {
        if (index < paramArray.Length) return paramArray[index];
        else return 0;
    }

    /// <summary>
    /// Shallow copy, so the clone shares the paramArray instance with the original.
    /// </summary>
    public DataAction Clone()
    {
        return (DataAction)MemberwiseClone();
    }
}
