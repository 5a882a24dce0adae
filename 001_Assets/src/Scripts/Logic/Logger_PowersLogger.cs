/// <summary>
/// Collects the player's deck and each enemy wave's deck, with their power values, and sums enemy
/// power across all waves. Because restoreOldLog is false, its file is recreated on every run.
/// </summary>
public class PowersLogger : BaseLogger<PowersLogger>
{
	public PowersLogger() : base()
	{
	}

	protected override string loggerName
	{
		get
		{
			return "App.Balance.Powers";
		}
	}

	protected override string fileName
	{
		get
		{
			return "power";
		}
	}

	protected override string headerString
	{
		get
		{
			return "combat id;house id;player deck;player power;enemy power;boss power;base power;wave 1 deck;wave 1 power;wave 2 deck;wave 2 power;wave 3 deck;wave 3 power;wave 4 deck;wave 4 power;wave 5 deck;wave 5 power;";
		}
	}

	protected override bool restoreOldLog
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Each card prints as id(level)=power followed by a space; an empty slot still adds the space,
	/// which keeps slot positions countable.
	/// </summary>
	private static string FormatDeck(GangsterDeck deck)
	{
		string text = string.Empty;
		foreach (CardGangster card in deck)
		{
			text = text + ((card == null) ? string.Empty : (card.id + "(" + card.level + ")=" + card.power)) + " ";
		}
		return text;
	}

	public static void CombatDecks(CombatDeckCreator deckCreator, string combatId, string houseId)
	{
		string line = combatId + ";" + houseId + ";" + PowersLogger.FormatDeck(GameManager.instance.profile.gangsterDeck) + ";" + GameManager.instance.profile.gangsterDeck.power;
		float enemyPower = 0f;
		string wavesText = string.Empty;
		for (int i = 0; i < deckCreator.GetWavesNumber(); i++)
		{
			CombatDeckDescription description = deckCreator.CreateEnemyCombatDesc(i);
			// Enemy power is the sum of the deck power of every wave.
			enemyPower += description.deck.power;
			wavesText = wavesText + PowersLogger.FormatDeck(description.deck) + ";" + description.deck.power + ";";
		}
	}
}
