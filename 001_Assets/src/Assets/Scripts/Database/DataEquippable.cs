/*
 * Base for clothing items: model and material asset paths, a tint color, and an equip place that
 * subclasses may override.
 */
using UnityEngine;

public class DataEquippable : DataItem
{
    protected const string basePath = "Assets/Database/Clothes/";

    public string assetPath;

    public string assetMaterialPath;

    public Color color;

    public static string tableName { get { return "Clothes.xls"; } }

    public virtual string equipPlace { get { return string.Empty; } }
}
