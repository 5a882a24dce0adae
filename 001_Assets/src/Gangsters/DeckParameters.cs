/*
 * Fills a deck summary panel from a GangsterDeck with localized strings. It shows the first card's
 * health and damage as leader values, health and damage totals over the non-null cards, per-clan
 * damage sums, and the deck cost against the profile's cost limit.
 */
using UnityEngine;

/// <summary>
/// Deck parameters.
/// </summary>
public class DeckParameters : MonoBehaviour
{
	public SpriteText textLeaderDmg;
	public SpriteText textLeaderHP;
	public SpriteText textTotalDmg;
	public SpriteText textTotalHP;
	public SpriteText textTotalCost;
	
	public SpriteText[] textClanStatPars;

	public void SetData(GangsterDeck deck)
	{
		gameObject.SetActiveRecursively(true);

		// The as-cast gives null when the first slot is empty or not a gangster, and the leader
		// texts then keep their previous values.
		CardGangster leader = deck[0] as CardGangster;
		if (leader != null)
		{
			// Leader hp and attack
			textLeaderHP.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_DECK_LEADER_HP"), leader.health);
			textLeaderDmg.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_DECK_LEADER_DMG"), leader.damage);
		}
		float totalDmg = 0;
		float totalHP = 0;
		// One counter per clan label, indexed by clanIconIndex, so every card's index must be
		// below textClanStatPars.Length.
		int[] clanStats = new int[textClanStatPars.Length];
		foreach (CardGangster card in deck)
		{
			if (card != null)
			{
				totalDmg += card.damage;
				totalHP += card.health;
				// Each card's damage is floored before summing, so 2.7 and 3.6 add 5 rather than
				// 6.
				clanStats[card.data.color.clanIconIndex] += Mathf.FloorToInt(card.damage);
			}
		}
		for (int i = 0; i < clanStats.Length; i++)
		{
			textClanStatPars[i].Text = "+" + clanStats[i];
		}
		// Total hp and attack
		textTotalHP.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_DECK_TOTAL_HP"), totalHP);
		textTotalDmg.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_DECK_TOTAL_DMG"), totalDmg);

		// Deck cost
		textTotalCost.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_DECK_TOTAL_COST"), deck.GetDeckCost(), GameManager.instance.profile.deckCost);
	}
}
