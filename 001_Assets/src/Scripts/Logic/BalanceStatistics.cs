/*
 * Builds semicolon-separated text lines for balance logging: combat start and end, loot, training,
 * evolving, earnings, sales, and pack, energy and slot purchases. Each public method returns one
 * line, or two joined by a line break, that begins with an event tag and the current time. The
 * only shared state is _combatStart. FormatCombatStart records it while the combat object is still
 * inactive, and FormatCombatEnd turns it into a duration and clears it. A start call must
 * therefore come before the end call for a duration to appear.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class BalanceStatiscics
{
	/// <summary>
	/// Tick count of the last logged combat start, or 0 when no start is pending, so one instance
	/// tracks one combat at a time.
	/// </summary>
	private long _combatStart;

	/// <summary>
	/// An empty text adds nothing, so a win with no loot or no money does not leave blank lines.
	/// </summary>
	private string NextLine(string text)
	{
		if (text == string.Empty)
		{
			return string.Empty;
		}
		return "\r\n" + text;
	}

	private string FormatCardGangster(CardGangster card)
	{
		return (card == null) ? string.Empty : (card.id + " " + card.level);
	}

	private string FormatTime()
	{
		return Utils.GetCurTime().ToString("MM/dd/yy hh:mm:ss");
	}

	/// <summary>
	/// Writes the profile balance for the given currency, then the currency name; a name matching
	/// the localized SC string selects code s, the HC string selects h, and any other name selects
	/// p.
	/// </summary>
	private string FormatMoney(PlayerProfile profile, string currency)
	{
		return profile.money.ToMoney().GetCurrency((currency != Strings.GetString("IDS_TEXTS_SC")) ? ((currency != Strings.GetString("IDS_TEXTS_HC")) ? "p" : "h") : "s") + ";" + currency;
	}

	private string FormatMoney(Money money)
	{
		return money.ToString() + ";" + money.GetName();
	}

	public string FormatCombatStart(CombatResult result, Combat combat, PlayerProfile profile)
	{
		// An inactive combat object marks the start call; when FormatCombatEnd reuses this method
		// on an active combat, the timer is left alone.
		if (!combat.gameObject.active)
		{
			this._combatStart = Utils.GetCurTime().Ticks;
		}
		// Deck slots 0 to 4 are indexed directly, so the deck needs at least five slots; slots 1
		// to 3 share one field separated by spaces, and empty slots print nothing.
		string line = ((!combat.gameObject.active) ? "combat_start;" : "combat_end;") + this.FormatTime() + ";" + profile.level + ";" + combat.name + ";" + this.FormatCardGangster((CardGangster)profile.gangsterDeck[0]) + ";" + this.FormatCardGangster((CardGangster)profile.gangsterDeck[1]) + " " + this.FormatCardGangster((CardGangster)profile.gangsterDeck[2]) + " " + this.FormatCardGangster((CardGangster)profile.gangsterDeck[3]) + ";" + this.FormatCardGangster((CardGangster)profile.gangsterDeck[4]);
		return line;
	}

	public string FormatCombatEnd(CombatResult result, Combat combat, PlayerProfile profile)
	{
		// Ticks are 100 ns, so dividing by 10,000,000 gives seconds, which are then multiplied by
		// Time.timeScale: 30 real seconds at scale 2 log as 60. With no recorded start the field
		// stays empty.
		string line = this.FormatCombatStart(result, combat, profile) + ";" + ((this._combatStart == 0L) ? string.Empty : ((int)((Utils.GetCurTime().Ticks - this._combatStart) * Time.timeScale / 10000000f)).ToString()) + ";" + ((!combat.WasVictory()) ? "lose" : "win");
		this._combatStart = 0L;
		if (combat.WasVictory())
		{
			line += this.NextLine(this.FormatDropCards(result, combat, profile));
			line += this.NextLine(this.FormatEarn(profile, result.AddedMoney));
		}
		return line;
	}

	private string FormatDropCards(CombatResult result, Combat combat, PlayerProfile profile)
	{
		if (result.GetDropCharIds().Count == 0)
		{
			return string.Empty;
		}
		string line = string.Concat(new object[]
		{
			"loot;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			combat.name,
			";"
		});
		// Drop ids and levels are read as parallel lists; each entry becomes "id level", separated
		// by commas, with no comma after the last.
		for (int i = 0; i < result.GetDropCharIds().Count; i++)
		{
			string previous = line;
			line = string.Concat(new object[]
			{
				previous,
				result.GetDropCharIds()[i],
				" ",
				result.GetDropCharLevels()[i],
				(i >= result.GetDropCharIds().Count - 1) ? string.Empty : ","
			});
		}
		return line;
	}

	public string FormatTrain(PlayerProfile profile, Money cost, CardGangster trainingCard, List<SelectableCard> gangsterList)
	{
		string line = string.Concat(new object[]
		{
			"spend_train;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			this.FormatMoney(cost),
			";",
			this.FormatCardGangster(trainingCard),
			";"
		});
		foreach (SelectableCard card in gangsterList)
		{
			// Only selected cards are listed, each followed by a space.
			if (card.selected)
			{
				line = line + this.FormatCardGangster((CardGangster)card.card) + " ";
			}
		}
		return line + ";" + this.FormatMoney(profile, cost.GetName());
	}

	public string FormatEvolve(PlayerProfile profile, Money cost, CardGangster evolveCard, List<SelectableCard> gangsterList)
	{
		// Unlike FormatTrain, this line has no player level, and the cost name repeats after the
		// cost; evolveCard is read directly, so it must not be null.
		string line = string.Concat(new object[]
		{
			"spend_evolve;",
			this.FormatTime(),
			";",
			this.FormatMoney(cost),
			";",
			cost.GetName(),
			";",
			evolveCard.id,
			" ",
			evolveCard.level,
			";"
		});
		// Every card in the list is written, whether it is selected or not.
		foreach (SelectableCard card in gangsterList)
		{
			line = line + this.FormatCardGangster((CardGangster)card.card) + " ";
		}
		return line + ";" + this.FormatMoney(profile, cost.GetName());
	}

	public string FormatEarn(PlayerProfile profile, Money money)
	{
		// An empty amount yields an empty string, which NextLine then drops from the combat-end
		// text.
		if (money.Empty())
		{
			return string.Empty;
		}
		return string.Concat(new object[]
		{
			"earn;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			this.FormatMoney(money),
			";",
			this.FormatMoney(profile, money.GetName())
		});
	}

	public string FormatSell(PlayerProfile profile, Money money, CardGangster soldCard)
	{
		return string.Concat(new object[]
		{
			"earn_sell;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			this.FormatMoney(money),
			";",
			this.FormatCardGangster(soldCard),
			";",
			this.FormatMoney(profile, money.GetName())
		});
	}

	public string FormatPack(PlayerProfile profile, Money cost, string packId, CardGangster packCard)
	{
		return string.Concat(new object[]
		{
			"spend_pack;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			cost.ToString(),
			";",
			cost.GetName(),
			";",
			packId,
			";",
			this.FormatCardGangster(packCard),
			";",
			this.FormatMoney(profile, cost.GetName())
		});
	}

	public string FormatEnergy(PlayerProfile profile, Money cost, int energy)
	{
		// The line ends with the new balance followed by the profile's energy.
		return string.Concat(new object[]
		{
			"spend_energy;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			cost.ToString(),
			";",
			cost.GetName(),
			";",
			energy,
			";",
			this.FormatMoney(profile, cost.GetName()) + ";" + profile.energy
		});
	}

	/// <summary>
	/// The line ends with the new balance followed by the gangster inventory limit.
	/// </summary>
	public string FormatSlots(PlayerProfile profile, Money cost, int slots)
	{
		return string.Concat(new object[]
		{
			"spend_slots;",
			this.FormatTime(),
			";",
			profile.level,
			";",
			cost.ToString(),
			";",
			cost.GetName(),
			";",
			slots,
			";",
			this.FormatMoney(profile, cost.GetName()) + ";" + profile.gangstersInventory.limit
		});
	}
}
