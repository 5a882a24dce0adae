/*
 * Leaderboard row showing a one-based rank before the name, so index 0 reads "1. name", followed
 * by the score in short format.
 */
using UnityEngine;

public class ILLBRecord : ILExpandedController {
    
    public SpriteText textName;
    public SpriteText textScore;
    public UIButton button;
    
    public void SetData(string name, int score, int index, bool expanded) {
        base.SetData(index, expanded);
        textName.Text = string.Format("{0}. {1}", index + 1, name);
        textScore.Text = Utils.ToStringLPShort(score);
    }
}
