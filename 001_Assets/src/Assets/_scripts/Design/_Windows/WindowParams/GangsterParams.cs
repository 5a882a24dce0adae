/*
 * Fills a panel of labels with one gangster card's stats and skill names, and hides the whole
 * panel when the card is null.
 */
using UnityEngine;
using Zenmetor.Localization;

public class GangsterParams : MonoHelper
{
    public SpriteText textLevel;
    public SpriteText textSkillLevel;
    public SpriteText textHP;
    public SpriteText textDamage;
    public SpriteText textCounter;
    public SpriteText textSkill;
    public SpriteText textLeaderSkill;

    public void SetData(CardGangster card)
    {
        if (card == null)
            gameObject.SetActiveRecursively(false);
        else
        {
            gameObject.SetActiveRecursively(true);

            textLevel.Text = card.level.ToString();
            // Skill level, health and damage are each prefixed by a fixed glyph character and a
            // space.
            textSkillLevel.Text = string.Format("{0} {1}", '\u0469', card.abilityLevel);
            textHP.Text = string.Format("{0} {1}", '\u0467', card.health);
            textDamage.Text = string.Format("{0} {1}", '\u0463', card.damage);
            textCounter.Text = card.data.counter.ToString();
            // Skill names are localization keys, and a missing ability shows the shared "none"
            // string. The passive ability fills the leader skill label.
            if(card.data.abilityActive != null)
                textSkill.Text = Strings.GetString(card.data.abilityActive.name);
            else
                textSkill.Text = Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");

            if(card.data.abilityPassive != null)
                textLeaderSkill.Text = Strings.GetString(card.data.abilityPassive.name);
            else
                textLeaderSkill.Text = Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");
        }
    }
}
