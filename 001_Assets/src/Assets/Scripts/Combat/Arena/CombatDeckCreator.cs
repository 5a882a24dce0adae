/*
 * Builds the enemy deck for each wave of a combat from a table row and the config's pool tables.
 * Power-based generation splits a total power over the enemies, matches each share to a pool
 * gangster and level, and scatters the picks over the waves. Special generation draws from one
 * pool per wave, in fixed order or by weighted chance, and normalizes its loot chances. Decks are
 * kept by wave index, an optional boss deck forms the extra last wave, and CreateEnemyCombatDesc
 * hands them out. Pool entries carry a name, an optional value after '=', an optional chance after
 * ',' and an optional script in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class CombatDeckDescription
{
    public GangsterDeck deck;
    public Filter       evoDropChances;
}

[Serializable]
public class CombatDeckCreator : IFillableFromTable
{
    /// <summary>
    /// Attempt limit for the random generation loops.
    /// </summary>
    private const int _trys        = 100;
    /// <summary>
    /// GenerateVariant rejects a split once its summed power drift reaches this; it also bounds
    /// GetPowerSortedGangster's search distance.
    /// </summary>
    private const int _maxDeviation = 5;

    public string boss;
    public int waves;

    private string[] _poolGangsters;
    public string generatingResult = string.Empty;
    public bool withLog = true;
    private string  _enemiesPool = string.Empty;

    private List<CombatDeckDescription> _generatedDecks = new List<CombatDeckDescription>();

    /// <summary>
    /// During a tutorial step no decks are generated, so CreateEnemyCombatDesc falls back. A
    /// non-empty "Waves number" cell selects power-based generation, otherwise special pools.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        _generatedDecks.Clear();

        boss         = table.GetValue("enemy boss");
        _enemiesPool = table.GetValue("enemies");

        if (GameManager.instance.profile.Tutorialstep != string.Empty)
            return true;

        if (table.GetValue("Waves number") != string.Empty)
            GenerateNormalDecks(table);
        else
            GenerateSpecialDecks(table);

        return true;
    }

    private void GenerateSpecialDecks(Table table)
    {
        // Space-separated pool names, one per wave; later waves reuse the last name, which is
        // written back into _enemiesPool.
        string[]    enemyPools  = _enemiesPool.Split(' ');

        // Each entry is one wave's gangster count, so the entry count is the wave count.
        int[]       wavesPower  = table.GetIntArrayValue("Waves");
        waves = wavesPower.Length;
        for(int i = 0; i < waves; i ++)
        {
            _enemiesPool = enemyPools[i < enemyPools.Length ? i : enemyPools.Length - 1];

            Table pool              = GameManager.instance.config.FindTable("combats.xls", "PoolsSpecial").FindRow(_enemiesPool);
            bool  fixedWave         = pool.GetBoolValue("Fixed wave");
            _poolGangsters          = pool.GetArrayValue("Monsters");
            List<string>tempGangsters= new List<string>(_poolGangsters);
            string      dropChances = pool.GetValue("Loot drops").Replace("\n", " ");
            float[]     deckChances = CreateDeckChances(tempGangsters);
            string[]    splitedGangsters = new string[wavesPower[i]];

            for (int j = 0; j < splitedGangsters.Length; j++)
            {
                // A fixed wave takes entries in order, repeating the last when the wave is longer
                // than the pool.
                int index = j;
                // Weighted pick over the normalized chances: with {25, 75} and a roll of 40, 40 -
                // 25 = 15 stays positive, so index 1 is taken; any remainder lands on the last
                // index.
                if (!fixedWave)
                {
                    float random = UnityEngine.Random.Range(0.0f, 100.0f);
                    index = 0;
                    while (index < deckChances.Length - 1 && random - deckChances[index] > 0)
                    {
                        random -= deckChances[index];
                        index ++;
                    }
                }
                else if(index >= tempGangsters.Count)
                    index = tempGangsters.Count - 1;

                splitedGangsters[j] = tempGangsters[index];
            }

            CombatDeckDescription cd = new CombatDeckDescription();
            cd.deck = CreateDeck(AddEmptyPlaces(splitedGangsters), 1);
            cd.evoDropChances = new Filter(dropChances, "CombatDeckCreator.evoDropChances");

            float  all = 0;
            foreach (FilterCategory f in cd.evoDropChances.filter)
            {
                all += f.chance;
            }

            // Rescales loot chances to percentages of their sum: weights 1 and 3 become 25 and 75.
            foreach (FilterCategory f in cd.evoDropChances.filter)
            {
                f.chance = f.chance * 100 / all;
            }

            _generatedDecks.Add(cd);
        }
    }

    /// <summary>
    /// The enemy count is raised to at least one per wave. Buckets span powers 0 to twice the cap.
    /// The total is tried at cap, then cap+1 and cap-1, and so on, keeping the first split that
    /// fits; generatingResult holds the configured cap either way.
    /// </summary>
    private void GenerateNormalDecks(Table table)
    {
        int     enemyPowerCap   = table.GetIntValue("EnemyPowerCap");
        waves       = table.GetIntValue("Waves number");
        int     enemyMaxLevel   = table.GetIntValue("EnemyMaxLevel");

        int     totalEnemies    = table.GetIntValue("Enemies number");

        if (totalEnemies < waves)
            totalEnemies = waves;

        List<string>[] powerSortedGangsters = CreatePowerSortedGangsters(enemyMaxLevel, enemyPowerCap * 2 + 1, _enemiesPool);

        List<string> gangsters = null;

        for (int j = 0; j < enemyPowerCap; j++)
        {
            gangsters = GenerateVariant(totalEnemies, powerSortedGangsters, enemyPowerCap + j);
            if (gangsters != null) break;

            gangsters = GenerateVariant(totalEnemies, powerSortedGangsters, enemyPowerCap - j);
            if (gangsters != null) break;
        }

        if(gangsters != null)
            GenerateDecks(gangsters, waves);
        generatingResult = enemyPowerCap.ToString();
    }

    /// <summary>
    /// Builds one deck per count string and resets the wave count, appending to the decks already
    /// stored. Fixed pools take entries in order, clamped to the last; other pools pick uniformly.
    /// </summary>
    public void SetEnemyGangsters(string[] enemiesMaxNumbers)
    {
        waves = enemiesMaxNumbers.Length;

        Table pool = GameManager.instance.config.FindTable("combats.xls", "Pools").FindRow(_enemiesPool);
        _poolGangsters = pool.GetArrayValue("Monsters");
        bool fixedWave = pool.GetBoolValue("Fixed wave");

        for(int i = 0; i < enemiesMaxNumbers.Length; i ++)
        {
            string[] splitedGangsters = new string[int.Parse(enemiesMaxNumbers[i])];

            for (int j = 0; j < splitedGangsters.Length; j++)
            {
                int index = fixedWave ? Math.Min(j, _poolGangsters.Length - 1) : UnityEngine.Random.Range(0, _poolGangsters.Length);
                splitedGangsters[j] = _poolGangsters[index];
            }

            CombatDeckDescription cd = new CombatDeckDescription();
            cd.deck = CreateDeck(AddEmptyPlaces(splitedGangsters), 1);

            _generatedDecks.Add(cd);
        }

    }

    
    /// <summary>
    /// Assigns each gangster to a random wave with room left and keeps the result only if every
    /// wave got at least two, or one when the average is under two per wave. Accepted waves get
    /// leading "nul" slots: 1 gangster becomes 3 slots, 2 become 3, 3 become 4.
    /// </summary>
    private void GenerateDecks(List<string> gangsters, int waves)
    {
        bool _successGeneration = false;
        int   traysLeft         = _trys;

        bool  elitedGeneration  = gangsters.Count / (float) waves < 2;

        // The capacity check also keeps the reselect loop below from spinning once every wave is
        // full.
        while (!_successGeneration && traysLeft-- > 0 && gangsters.Count <= waves * CombatSpawner.gangstersNumber)
        {
            var distribution = new List<string>[waves];
            var levels       = new List<int>[waves];
            var sceneRoles   = new List<string>[waves];
            foreach(string g in gangsters)
            {
                int takenIndex = UnityEngine.Random.Range(0, waves);
                while(distribution[takenIndex] != null && distribution[takenIndex].Count >= CombatSpawner.gangstersNumber)
                    takenIndex = UnityEngine.Random.Range(0, waves);

                if(distribution[takenIndex] == null)
                    distribution[takenIndex] = new List<string>();
                if(levels[takenIndex] == null)
                    levels[takenIndex] = new List<int>();
                if(sceneRoles[takenIndex] == null)
                    sceneRoles[takenIndex] = new List<string>();

                // Entries are "id level script" as built by CreatePowerSortedGangsters.
                distribution[takenIndex].Add(g.Split(' ')[0]);
                levels[takenIndex].Add(int.Parse(g.Split(' ')[1]));
                sceneRoles[takenIndex].Add(g.Split(' ')[2]);
            }

            _successGeneration = true;
            foreach (var separate in distribution)
            {
                if (separate == null || separate.Count < (elitedGeneration ? 1 : 2) || separate.Count > CombatSpawner.gangstersNumber)
                    _successGeneration = false;

            }
            
            if(_successGeneration)
            {
                for (int i = 0; i < waves; i++)
                {
                    var description = new CombatDeckDescription();
                    description.deck = new GangsterDeck();
                    if(distribution[i].Count < 4)
                    {
                        distribution[i].Insert(0, "nul");
                        levels[i].Insert(0, 1);
                        sceneRoles[i].Insert(0, string.Empty);
                    }
                    if(distribution[i].Count < 3)
                    {
                        distribution[i].Insert(0, "nul");
                        levels[i].Insert(0, 1);
                        sceneRoles[i].Insert(0, string.Empty);
                    }

                    description.deck.LoadForCombat(distribution[i].ToArray(), levels[i].ToArray(), 1, sceneRoles[i].ToArray());
                    _generatedDecks.Add(description);
                }
            }
        }

        _generatedDecks.Sort(new GangsterDeckComparer());
    }

    /// <summary>
    /// Lists each pool gangster found in the database at every level from 1 to enemyMaxLevel under
    /// the power it has at role index 1; powers past the last bucket are dropped.
    /// </summary>
    private List<string>[] CreatePowerSortedGangsters(int enemyMaxLevel, int listsNumber, string enemiesPool)
    {
        Table pool = GameManager.instance.config.FindTable("combats.xls", "Pools").FindRow(enemiesPool);
        _poolGangsters = pool.GetArrayValue("Monsters");

        List<string>[] powerSortedGangsters = new List<string>[listsNumber];
        for (int g = 0; g < _poolGangsters.Length; g++)
        {
            string gangster = GetOnlyName(_poolGangsters[g]);
            string script = GetScript(_poolGangsters[g]);
            if (GameManager.instance.database[gangster] == null)
                continue;

            CardGangster cg = new CardGangster(GameManager.instance.database[gangster]);
            for (int level = 1; level <= enemyMaxLevel; level++)
            {
                cg.level = level;
                cg.roleIndex = 1;
                if (cg.power < powerSortedGangsters.Length && powerSortedGangsters[cg.power] == null)
                    powerSortedGangsters[cg.power] = new List<string>();
                if(cg.power < powerSortedGangsters.Length)
                    powerSortedGangsters[cg.power].Add(cg.id + " " + level + " " + script);
            }
        }

        return powerSortedGangsters;
    }

    /// <summary>
    /// Picks totalEnemies - 1 distinct cut points in [0, total) and takes the gaps as powers: total
    /// 10 with cuts {3, 7} gives 3, 4, 3, and a cut at 0 gives a 0 share. Every share must map to a
    /// bucket with drift under _maxDeviation. The mapping then reruns from zero drift, taking a
    /// random entry per bucket. Null means the total is below the enemy count or the attempts ran
    /// out.
    /// </summary>
    private List<string> GenerateVariant(int totalEnemies, List<string>[] powerSortedGangsters, int enemyPowerCap)
    {
        if (enemyPowerCap < totalEnemies)
        {
            return null;
        }

        bool _successGeneration = false;
        int   traysLeft = _trys;
        List<int> distribution = new List<int>();
        List<int> powerGangsters = new List<int>();

        while (!_successGeneration && traysLeft-- > 0)
        {
            distribution.Clear();

            int backDistribution = totalEnemies - 1;
            int fillTrys = _trys;

            while (backDistribution > 0 && fillTrys-- > 0)
            {
                int division = UnityEngine.Random.Range(0, enemyPowerCap);
                if (distribution.Contains(division) == false)
                {
                    distribution.Add(division);
                    backDistribution--;

                }
            }
            // Only an exhausted counter ends at -1; finishing the cuts leaves it at 0 or more.
            if (fillTrys == -1)
            {
                return null;
            }

            distribution.Sort();

            powerGangsters.Clear();
            for (int i = 0; i < distribution.Count + 1; i++)
                powerGangsters.Add((i == distribution.Count ? enemyPowerCap : distribution[i]) - (i == 0 ? 0 : distribution[i - 1]));

            _successGeneration = true;
            int deviation = 0;

            foreach (int power in powerGangsters)
            {
                if (GetPowerSortedGangster(power, powerSortedGangsters, ref deviation) == null)
                    _successGeneration = false;
            }
            if (_successGeneration && Math.Abs(deviation) < _maxDeviation)
            {
                List<string> gangsters = new List<string>();
                deviation = 0;
                foreach (int power in powerGangsters)
                {
                    List<string> levelGangsters = GetPowerSortedGangster(power, powerSortedGangsters, ref deviation);
                    int index = levelGangsters.Count;
                    index = UnityEngine.Random.Range(0, index);

                    gangsters.Add(levelGangsters[index]);
                }
                return gangsters;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches outward from power minus the drift so far, one step up before one step down, up to
    /// distance 4, and adds the shift to deviation. Power 4 with bucket 4 empty and 5 filled gives
    /// bucket 5 and drift 1, so a later share of 3 starts at 2. Bucket 0 is never returned.
    /// </summary>
    private List<string> GetPowerSortedGangster(int power, List<string>[] powerSortedGangsters, ref int deviation)
    {
        for (int safeDev = 0; safeDev < _maxDeviation; safeDev++)
        {
            int newPower = power - deviation + safeDev;
            if (newPower > 0 && newPower < powerSortedGangsters.Length && powerSortedGangsters[newPower] != null)
            {
                deviation += newPower - power;
                return powerSortedGangsters[newPower];
            }
            newPower = power - deviation - safeDev;
            if (newPower > 0 && newPower < powerSortedGangsters.Length && powerSortedGangsters[newPower] != null)
            {
                deviation += newPower - power;
                return powerSortedGangsters[newPower];
            }
        }
        return null;
    }

    /// <summary>
    /// A set boss adds one wave after the generated ones.
    /// </summary>
    public int GetWavesNumber()
    {
        return waves + (boss == string.Empty ? 0 : 1);
    }

    public CombatDeckDescription CreateEnemyCombatDesc(int wave)
    {
        // A wave index equal to the generated count gets the boss deck at role 2. Past the stored
        // decks comes a one-gangster deck of the database's first gangster type, with a Bot
        // reaction when even wave 0 has none.
        if (wave == waves && boss != string.Empty)
        {
            return new CombatDeckDescription()
            {
                deck = CreateDeck(AddEmptyPlaces(boss.Split(' ')), 2)
            };
        }
        else if (wave < _generatedDecks.Count)
            return _generatedDecks[wave];
        else
        {
            if (wave == 0)
            {
                Bot.SimpleReaction("DeckGenerationFailed");
            }
            return new CombatDeckDescription()
            {
                deck = CreateDeck(AddEmptyPlaces(new string[]{GameManager.instance.database.GetItemIdsByType<DataGangster>()[0]}), 1)
            };
        }
    }

    /// <summary>
    /// Centers one to three gangsters among five slots; other lengths pass through unchanged.
    /// </summary>
    private static string[] AddEmptyPlaces(string[] selectedGangsters)
    {
        if(selectedGangsters.Length == 1)
            return new string[]{ "nul", "nul", selectedGangsters[0], "nul", "nul", };
        else if(selectedGangsters.Length == 2)
            return new string[]{ "nul", selectedGangsters[0], selectedGangsters[1], "nul", "nul", };
        else if(selectedGangsters.Length == 3)
            return new string[]{ "nul", selectedGangsters[0], selectedGangsters[1], selectedGangsters[2], "nul", };
        return selectedGangsters;
    }

    /// <summary>
    /// Level defaults to 1 without an '=' part. The passed entries are overwritten with their text
    /// before '('.
    /// </summary>
    private GangsterDeck CreateDeck(string[]  splittedGangsters, int role)
    {
        string[]    names    = new string[splittedGangsters.Length];
        int[]       levels   = new int   [splittedGangsters.Length];
        string[]    scripts  = new string[splittedGangsters.Length];

        for (int i = 0; i < splittedGangsters.Length; i++)
        {
            scripts[i] = GetScript(splittedGangsters[i]);
            splittedGangsters[i] = splittedGangsters[i].Split('(')[0];
            names[i]   = GetOnlyName(splittedGangsters[i]);

            string s = GetParam(splittedGangsters[i]);
            levels[i]  = s == string.Empty ? 1 : int.Parse(s);
        }

        GangsterDeck bgd = new GangsterDeck();
        bgd.LoadForCombat(names, levels, role, scripts);
        return bgd;
    }

    /// <summary>
    /// Entries without a ',' get 0; the rest become percentages of the sum, e.g. 20 and 60 give 25
    /// and 75.
    /// </summary>
    private static float[] CreateDeckChances(List<string>   splittedGangsters)
    {
        float[]     chances  = new float[splittedGangsters.Count];

        float sum = 0;
        for (int i = 0; i < splittedGangsters.Count; i++)
        {
            string longName = splittedGangsters[i].Split('(')[0];
            string s = GetParam2(longName);
            chances[i] = s == string.Empty ? 0 : float.Parse(s, CultureInfo.InvariantCulture);

            sum += chances[i];
        }
        for (int i = 0; i < splittedGangsters.Count; i++)
            chances[i] = chances[i] * 100f / sum;

        return chances;
    }

    /// <summary>
    /// Text before '=' if it precedes any '(', else before '(': "thug=3,20(ai)" gives "thug".
    /// </summary>
    public static string GetOnlyName(string longName)
    {
        int assignIndex = longName.IndexOf("="), scriptIndex = longName.IndexOf("(");
        if (assignIndex != -1)
            if (scriptIndex == -1 || scriptIndex > assignIndex)
                return longName.Substring(0, assignIndex);
        if (scriptIndex != -1)
            return longName.Substring(0, scriptIndex);
        return longName;
    }

    /// <summary>
    /// Text between '=' and the first ',' or the end, so "thug=3,20" gives "3"; CreateDeck cuts the
    /// script off before calling it.
    /// </summary>
    private static string GetParam(string longName)
    {
        int assignIndex = longName.IndexOf("=");
        int commaIndex  = longName.IndexOf(",");
        return assignIndex != -1 ? longName.Substring(assignIndex + 1, (commaIndex > -1 ? commaIndex : longName.Length) - 1 - assignIndex) : string.Empty;
    }
    /// <summary>
    /// Everything after the first ','.
    /// </summary>
    private static string GetParam2(string longName)
    {
        int commaIndex  = longName.IndexOf(",");
        return commaIndex != -1 ? longName.Substring(commaIndex + 1, longName.Length - 1 - commaIndex) : string.Empty;
    }

    /// <summary>
    /// Text inside the first '(' and ')'; empty if either is missing.
    /// </summary>
    private static string GetScript(string longName)
    {
        int scriptIndex      = longName.IndexOf("(");
        int scriptEndIndex   = longName.IndexOf(")");
        return scriptIndex != -1 && scriptEndIndex != -1 ? longName.Substring(scriptIndex + 1, scriptEndIndex - scriptIndex - 1) : string.Empty;
    }

    /// <summary>
    /// Checks names in the pool loaded by the last generation, then each space-separated boss
    /// entry.
    /// </summary>
    public bool IsInPoolOrBoss(string id)
    {
        foreach (string gangster in _poolGangsters)
        {
            if (GetOnlyName(gangster) == id)
                return true;
        }

        string[] bosses = boss.Split(' ');

        foreach (string gangster in bosses)
        {
            if (GetOnlyName(gangster) == id)
                return true;
        }

        return false;
    }
}
