/*
 * Names the common balance logger and gives its file the prefix balance. One BalanceStatiscics
 * formatter is kept in a static field, so a single combat start time survives between calls.
 */
using System.Collections.Generic;

public class CommonLogger : BaseLogger<CommonLogger>
{
	public CommonLogger()
	{
	}

	protected override string loggerName
	{
		get
		{
			return "App.Balance.Common";
		}
	}

	protected override string fileName
	{
		get
		{
			return "balance";
		}
	}

	/// <summary>
	/// Created on first read and reused after that.
	/// </summary>
	private static BalanceStatiscics statistics
	{
		get
		{
			if (CommonLogger._statistics == null)
			{
				CommonLogger._statistics = new BalanceStatiscics();
			}
			return CommonLogger._statistics;
		}
	}

	public static void CombatEnd(CombatResult result, Combat combat, PlayerProfile profile)
	{
	}

	public static void CombatStart(CombatResult result, Combat combat, PlayerProfile profile)
	{
	}

	public static void Train(PlayerProfile profile, Money cost, CardGangster trainingCard, List<SelectableCard> gangsterList)
	{
	}

	public static void Evolve(PlayerProfile profile, Money cost, CardGangster trainingCard, List<SelectableCard> gangsterList)
	{
	}

	public static void Sell(PlayerProfile profile, Money money, CardGangster soldCard)
	{
	}

	public static void Pack(PlayerProfile profile, Money cost, string packId, CardGangster packCard)
	{
	}

	public static void Energy(PlayerProfile profile, Money cost, int energy)
	{
	}

	public static void Slots(PlayerProfile profile, Money cost, int slots)
	{
	}

	private static BalanceStatiscics _statistics;
}
