/*
 * Builds a multi-line stat summary for one gangster card and, for leaders only, a leader-skill
 * line. A null card hides the panel, and nothing else is set.
 */
using UnityEngine;
using Zenmetor.Localization;

public class GangsterShortParams : MonoBehaviour
{
    public SpriteText textParams;
    public SpriteText textAbilityPassive;
    public SpriteText textAbilityPassiveDesc;

    public void SetData(CardGangster card, bool isLeader, bool showCost, bool isLeaderSkillInactive)
    {
        gameObject.SetActiveRecursively(card != null);
        if (card == null)
            return;

        // Each line uses inline color tags, one color for the label and another for the value. The
        // level line reads as current/max, e.g. 5/30.
        string str = string.Format("[#7F8A90]{0}: [#FFFFFF]{1} {2}", Strings.GetString("IDS_TEXTS_STAT_NAME_HP"), '\u0467', card.health);
        str += string.Format("\n[#7F8A90]{0}: [#FFFFFF]{1} {2}", Strings.GetString("IDS_TEXTS_STAT_NAME_DMG"), '\u0463', card.damage);
        str += string.Format("\n[#7F8A90]{0} [#FFFFFF]{1}", Strings.GetString("IDS_TEXTS_GANSTER_STAT_COUNTER"), card.data.counter);
        str += string.Format("\n[#7F8A90]{0}: [#FFFFFF]{1}/{2}", Strings.GetString("IDS_TEXTS_STAT_NAME_LVL"), card.level, card.data.levelMax);

        if (showCost)
        {
            str += string.Format("\n[#7F8A90]{0} [#FFFFFF]{1}", Strings.GetString("IDS_TEXTS_GANSTER_STAT_COST"), card.data.cost);
        }
        textParams.Text = str;

        // The leader labels are filled only when isLeader is true and the card has a passive
        // ability; otherwise both labels are hidden.
        if (!isLeader || card.data.abilityPassive == null)
        {
            textAbilityPassive.gameObject.SetActiveRecursively(false);
            textAbilityPassiveDesc.gameObject.SetActiveRecursively(false);
        }
        else
        {
            textAbilityPassive.Text = Consts.STR_COLOR_TEXT_GRAY + Strings.GetString("IDS_TEXTS_GANSTER_STAT_LEADER_SKILL");
            // An inactive leader skill shows a generic notice at size 6 instead of the skill name
            // at size 7.3.
            textAbilityPassiveDesc.SetCharacterSize(isLeaderSkillInactive ? 6f : 7.3f);
            textAbilityPassiveDesc.Text = Strings.GetString(isLeaderSkillInactive ? "IDS_TEXTS_GANGSTER_NON_ACTIVE_SKILL" : card.data.abilityPassive.name);
        }
    }
}
