/// <summary>
/// Runs the drop roll for each enemy wave of a combat ten times and builds the dropped gangster ids
/// into one semicolon-separated row, starting with the combat id and name. Because restoreOldLog is
/// false, its file is recreated rather than appended to.
/// </summary>
public class DropLogger : BaseLogger<DropLogger>
{
	public DropLogger() : base()
	{
	}

	protected override string loggerName
	{
		get
		{
			return "App.Balance.Drop";
		}
	}

	protected override string fileName
	{
		get
		{
			return "drop";
		}
	}

	protected override string headerString
	{
		get
		{
			return "combat id;wave 1 drop;wave 2 drop;wave 3 drop;wave 4 drop;wave 5 drop;wave 6 drop;wave 7 drop;wave 8 drop;";
		}
	}

	protected override bool restoreOldLog
	{
		get
		{
			return false;
		}
	}

	public static void CombatDecks(CombatDeckCreator deckCreator, CombatDrop drop, string combatId, string combatName)
	{
		string line = combatId + ";" + combatName + ";";
		// Enemy drop stats come from page 0 of gangsters.xls and are filled by gangster id.
		Table table = GameManager.instance.config.FindTable("gangsters.xls", 0);
		for (int i = 0; i < 10; i++)
		{
			for (int j = 0; j < deckCreator.GetWavesNumber(); j++)
			{
				CombatDeckDescription description = deckCreator.CreateEnemyCombatDesc(j);
				GangsterDrop[] drops = new GangsterDrop[CombatSpawner.gangstersNumber];
				for (int k = 0; k < drops.Length; k++)
				{
					if (description.deck[k] == null)
					{
						drops[k] = null;
					}
					else
					{
						drops[k] = new GangsterDrop();
						drops[k].name = description.deck[k].data.id;
						table.FillObject(drops[k], description.deck[k].data.id);
					}
				}
				// The last wave counts as a boss wave only when the deck creator names a boss.
				drop.CalculateDrop(drops, j, j + 1 == deckCreator.GetWavesNumber() && deckCreator.boss != string.Empty, description.evoDropChances);
				for (int l = 0; l < drops.Length; l++)
				{
					if (drops[l] != null && !(drops[l].droppedId == string.Empty))
					{
						line += drops[l].droppedId;
						// A level is added only when the drop is the gangster itself; any other
						// dropped id is written alone.
						if (drops[l].name == drops[l].droppedId)
						{
							line = line + " " + ((CardGangster)description.deck[l]).level;
						}
					}
				}
				line += ";";
			}
			// Pads each pass to eight wave columns; for example, a combat with three waves adds
			// five more semicolons.
			for (int m = 0; m < 8 - deckCreator.GetWavesNumber(); m++)
			{
				line += ";";
			}
		}
	}
}
