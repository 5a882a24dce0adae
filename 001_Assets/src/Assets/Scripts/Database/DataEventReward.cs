/*
 * Plain holder for one event reward: a score requirement or offset, a money amount and a list of
 * packs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataEventReward
{
    public int     Requirement;
    public int     ScoreOffset;
    public Money   MoneyReward;
    public List<DataPack> packRewards;

    public DataEventReward()
    {
        this.Requirement = 0;
        this.MoneyReward = new Money();
        packRewards = new List<DataPack>();
    }

    /// <summary>
    /// Stores the given Money and list as references, not copies.
    /// </summary>
    public DataEventReward(int r, int so, Money m, List<DataPack> p)
    {
        this.Requirement = r;
        this.ScoreOffset = so;
        this.MoneyReward = m;
        this.packRewards = p;
    }
}
