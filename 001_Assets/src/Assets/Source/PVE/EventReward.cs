/*
 * Holds one player's result for an event reward. It adds medal, reward tier, rank, accumulated
 * points and reached checkpoints to the base reward data, and -1 means a value is unset.
 * AddEventReward folds another result into this one, so several partial results can be merged into
 * one summary.
 */
using System.Collections.Generic;

public class EventReward : DataEventReward {
    public int PointsAcumulated;
    public List<int> CheckpointsReached;
    public int RewardTier;
    public int Medal;
    public int Rank;
        
    /// <summary>
    /// Every tracked value starts at -1 so that AddEventReward treats it as unset;
    /// CheckpointsReached stays null.
    /// </summary>
    public EventReward() {
        RewardTier = -1;
        Medal = -1;
        PointsAcumulated = -1;
        Rank = -1;
    }

    /// <summary>
    /// A negative ch means no checkpoint was reached, and CheckpointsReached is then left null.
    /// </summary>
    public EventReward(DataEventReward er, int med, int rt, int ch, int rank) : base( er.Requirement, er.ScoreOffset, er.MoneyReward, er.packRewards) {
        RewardTier = rt;
        Medal = med;
        Rank = rank;

        if( ch >= 0 ) {
            CheckpointsReached = new List<int>();
            CheckpointsReached.Add(ch);
        }
    }

    /// <summary>
    /// Requirement and RewardTier keep the larger value, and Medal keeps the smallest non-negative
    /// value. Rank takes the incoming value, money is added, and packs and checkpoints are
    /// appended. Example: Medal 2 merged with 1 gives 1, and merged with -1 it stays 2.
    /// </summary>
    public void AddEventReward(EventReward er) {
        if (er == null) {
            return;
        }

        if (er.Requirement > Requirement) {
            Requirement = er.Requirement;
        }

        if (er.Medal >= 0) {
            if (er.Medal < Medal || Medal < 0) {
                Medal = er.Medal;
            }
        }

        Rank = er.Rank;

        if (er.MoneyReward != null) {
            if (MoneyReward != null) {
                MoneyReward.Add(er.MoneyReward);
            } else {
                MoneyReward = er.MoneyReward;
            }
        }

        if (er.packRewards != null && er.packRewards.Count > 0) {
            if (packRewards == null) {
                packRewards = new List<DataPack>();
            }

            foreach (DataPack packReward in er.packRewards) {
                packRewards.Add(packReward);
            }
        }

        if (er.RewardTier > RewardTier) {
            RewardTier = er.RewardTier;
        }

        if (er.CheckpointsReached != null) {
            if (CheckpointsReached == null) {
                CheckpointsReached = new List<int>();
            }
            foreach (int cp  in er.CheckpointsReached) {
                CheckpointsReached.Add(cp);
            }
        }
    }
}
