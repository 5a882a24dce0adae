/// <summary>
/// Holds one combat row: rewards, energy cost, total wave count, boss and which initiatives are
/// enabled; FillFromTable derives the wave count and whether the enemy has initiative.
/// </summary>
public class DataCombat : DataItem
{
    private const string baseName = "Combats";
    private const string basePath = "Assets/Database/Combats/";

    public Money rewardMoney;

    public int rewardXP;

    public int energy;

    public int waveNumber;

    public string[] initiativesEnable;

    public bool enemyInitiative;

    public string enemyBoss;

    public static string tableName { get { return "Combats.xls"; } }
    public static int tablePage { get { return 0; } }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);

        name = table.GetValue("name(locale_uid)");
        rewardMoney = new Money(table.GetValue("RewardMoney"));
        rewardXP = table.GetIntValue("RewardXP");
        energy = table.GetIntValue("Energy");
        waveNumber = table.GetIntValue("Waves number");
        string[] waves = table.GetArrayValue("Waves");
        // Total waves are the number column plus the listed waves, plus one when a boss is set;
        // for example, 0 with two listed waves and a boss gives 3.
        waveNumber += waves.Length;

       
        string boss=table.GetValue("enemy boss");
        if (!string.IsNullOrEmpty(boss))
        {
            waveNumber +=1;
        }
        initiativesEnable = table.GetValue("InitiativeEnable").Split(' ');
        enemyBoss=table.GetValue("enemy boss");
        enemyInitiative = false;
        // Ids containing "Tutorial" never get enemy initiative; otherwise any "1" token, as in "0
        // 1 0", turns it on.
        if (!id.Contains("Tutorial"))
        {
            foreach (string s in initiativesEnable)
            {
                if (s.Equals("1"))
                {
                    enemyInitiative = true;
                    break;
                }
            }
        }

        return true;
    }
}
