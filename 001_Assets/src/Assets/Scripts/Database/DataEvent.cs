/*
 * Reads a timed event: localized title, type constant, dates and three optional reward lists. Each
 * reward cell holds one line per reward in the form "key:items", which ParseRewards splits and
 * CreateEventReward parses into a DataEventReward.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class DataEvent : Data
{
    public DateTime startDate;
    public DateTime endDate;
    public string title;
    public string type;
    public DataEventReward[] medalRewards;
    public DataEventReward[] nonMedalRewards;
    public DataEventReward[] checkpoints;
    public int tableColumn;

    public static string tableName { get { return "Events.xls"; } }
    public static int tablePage { get { return 0; } }

    protected override bool FillFromTable(Table table)
    {
        base.FillFromTable(table);
        title = Strings.GetString(string.Format("IDS_TEXTS_{0}", table.GetValue("Title")));
        string typeKey = table.GetValue("Type");
        // The Type cell names a static field of GameSpyConsts, read through reflection; an unknown
        // name makes GetField return null and the next call throw.
        type = (string)typeof(GameSpyConsts).GetField(typeKey).GetValue(null);

        startDate = DateTime.Parse(table.GetValue("StartDate"));
        endDate = DateTime.Parse(table.GetValue("EndDate"));
        // Adding a day and removing a second makes a midnight EndDate cover that whole day, ending
        // at 23:59:59.
        endDate = endDate.AddDays(1);
        endDate = endDate.AddSeconds(-1);

        // An empty reward cell leaves its array null rather than empty.
        if (!string.IsNullOrEmpty(table.GetValue("MedalRewards")))
        {
            medalRewards = ParseRewards(table.GetValue("MedalRewards"));
        }

        if (!string.IsNullOrEmpty(table.GetValue("NonMedalRewards")))
        {
            nonMedalRewards = ParseRewards(table.GetValue("NonMedalRewards"));
        }

        if (!string.IsNullOrEmpty(table.GetValue("Checkpoints")))
        {
            checkpoints = ParseRewards(table.GetValue("Checkpoints"));
        }
        
        tableColumn = int.Parse(table.GetValue("TableColumn"));

        return true;
    }

    private DataEventReward[] ParseRewards(string str)
    {
        // Spaces are removed first, so "100 s" becomes "100s".
        str = str.Replace(" ", string.Empty);
        string[] lines = str.Split('\n');
        DataEventReward[] rewards = new DataEventReward[lines.Length];

        for (int i = 0; i < lines.Length; ++i)
        {
            rewards[i] = CreateEventReward(lines[i]);
        }

        return rewards;
    }

    private DataEventReward CreateEventReward(string datastr)
    {
        string[] elements = datastr.Split(':');
        int requirement = -1;
        int offset = -1;
        // Exactly one of requirement and offset is set, and the other stays -1; "+50" gives offset
        // 50.
        if (elements[0].StartsWith("+"))
        {
            offset = int.Parse(elements[0].Substring(1, elements[0].Length - 1));
        }
        else
        {
            requirement = int.Parse(elements[0]);
        }
        string[] rewards = elements[1].Split(',');
        List<DataPack> pr = new List<DataPack>();
        string mrstr = string.Empty;
        foreach(string reward in rewards)
        {
            // Pack ids not found in the database are dropped; tokens ending in s, h or p are
            // gathered with spaces into one Money text, and other tokens are ignored.
            if (reward.StartsWith("Pack"))
            {
                DataPack dp = FindItem<DataPack>(reward);
                if(dp != null)
                {
                    pr.Add(dp);
                }
            }
            else if (reward.EndsWith("s") || reward.EndsWith("h") || reward.EndsWith("p"))
            {
                mrstr = mrstr + reward + " ";
            }
        }
        Money mr = new Money(mrstr);
        return new DataEventReward(requirement, offset, mr, pr);
    }

    public bool IsIdentical(DataEvent de)
    {
        if (de == null){
            return false;
        }
        // Events match when type and start date are equal; null never matches.
        return this.type.Equals(de.type) && this.startDate.CompareTo(de.startDate) == 0;
    }
}
