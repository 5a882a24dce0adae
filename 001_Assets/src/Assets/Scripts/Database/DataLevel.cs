/*
 * Holds one player level row: XP required, energy, money reward, deck cost, friend count and a
 * reward pack.
 */
using System;

[Serializable]
public class DataLevel : Data
{
    private const string baseName = "Player";
    private const string basePath = "Assets/Database/Player/";
    public int requiredXP;
    public int power;
    public Money reward;
    public DataPack pack;
    public int deckCost;
    public int friends;

    public static string tableName { get { return "Player.xls"; } }
    public static int tablePage { get { return 0; } }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        requiredXP = table.GetIntValue("Xp");
        // The Energy column is stored in power.
        power = table.GetIntValue("Energy");
        reward = new Money(table.GetValue("Reward"));
        deckCost = table.GetIntValue("DeckCost");
        friends = table.GetIntValue("Friends");
        // The pack lookup gives null when the id's entry is not a DataPack.
        pack = FindItem<DataPack>(table.GetValue("LevelReward"));

        return true;
    }
}
