/*
 * Holds one training row of required XP per rarity level.
 */
using System;
using UnityEngine;

[Serializable]
public class DataGangsterLevel : Data
{
    private const string baseName = "GangsterTrainings";
    private const string basePath = "Assets/Database/GangsterTrainings/";

    public int[] requiredXP;

    public static string tableName { get { return "GangsterTrainings.xls"; } }
    public static int tablePage { get { return 0; } }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        // Seven fixed entries: index i comes from column "Rarity" + (i + 1), so index 0 reads
        // Rarity1 and index 6 reads Rarity7.
        requiredXP = new int[7];
        for (int i = 0; i < requiredXP.Length; i++)
        {
            requiredXP[i] = table.GetIntValue("Rarity" + (i + 1));
        }

        return true;
    }
}
