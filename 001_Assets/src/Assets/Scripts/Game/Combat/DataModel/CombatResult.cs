/*
 * Carries one fight's identity (mode, combat name, house, coop partner) and its earnings: money,
 * XP, and dropped gangster ids with their levels. During the fight OnKillGangster records each
 * enemy's rolled drop, and AddDrops accepts drop lists after checking them against the combat. On
 * a victory, OnCombatFinished pays everything into the profile and advances the house, setting
 * mapJustCompleted when the current map becomes complete. CombatRules reads Mode, House and
 * mapJustCompleted to decide where to go after the fight.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CombatResult
{
	public CardMap mapJustCompleted;

	public int oldPlayerLevel;

	public int oldPlayerXP;

	private Money _addedMoney = new Money();

	private int _addedXP;

	private string _combatName = "Combat0001";

	private CombatRules.CombatMode _mode;

	private CardHouse _house;

	/// <summary>
	/// Parallel to _dropLevels: the entry at each index gives the level for the id at the same
	/// index.
	/// </summary>
	private List<string> _dropIds = new List<string>();

	private List<int> _dropLevels = new List<int>();

	private CoopPartner _partner;

	public bool pointsWereRecieved;

	public CombatRules.CombatMode Mode
	{
		get
		{
			return _mode;
		}
	}

	public Money AddedMoney
	{
		get
		{
			return _addedMoney;
		}
	}

	public int addedXP
	{
		get
		{
			return _addedXP;
		}
		set
		{
			_addedXP = value;
		}
	}

	public CardHouse House
	{
		get
		{
			return _house;
		}
	}

	public string Name
	{
		get
		{
			return _combatName;
		}
	}

	public CoopPartner Partner
	{
		get
		{
			return _partner;
		}
	}

	public CombatResult(CombatRules.CombatMode mode, string combatName, CardHouse house, CoopPartner partner)
	{
		_house = house;
		_mode = mode;
		_partner = partner;
		_combatName = combatName;
	}

	/// <summary>
	/// Returns the live list, so callers' changes alter what OnCombatFinished grants.
	/// </summary>
	public List<int> GetDropCharLevels()
	{
		return _dropLevels;
	}

	public List<string> GetDropCharIds()
	{
		return _dropIds;
	}

	public void SetPartner(CoopPartner partner)
	{
		_partner = partner;
	}

	public void SetCombatName(string combatName)
	{
		_combatName = combatName;
	}

	public void SetHouse(CardHouse house)
	{
		_house = house;
	}

	public void AddDrops(List<string> ids, List<int> levels, Combat combat)
	{
		// The whole batch is ignored if it holds more ids than wave+1 or than the deck's wave
		// count, so wave 1 allows at most 2. Each id must be in the pool, the boss set or the
		// evolution filter, and its level must not exceed the cap for wave+1. Failing entries are
		// skipped, not clamped.
		if (ids.Count <= combat.wave + 1 && ids.Count <= combat.deckCreator.GetWavesNumber())
		{
			int waveValue = Combat.GetWaveValue(combat.drop.maxLevels, combat.wave + 1);
			for (int i = 0; i < ids.Count; i++)
			{
				if ((combat.deckCreator.IsInPoolOrBoss(ids[i]) || combat.drop.IsInEvo(ids[i], combat)) && levels[i] <= waveValue)
				{
					_dropIds.Add(ids[i]);
					_dropLevels.Add(levels[i]);
				}
			}
		}
	}

	public void OnKillGangster(Gangster g, Combat combat)
	{
		// Only enemy kills outside animation tests record drops.
		if (g.SceneSide == CombatSpawner.ourSide || combat.animationTest[CombatSpawner.ourSide] != null || combat.animationTest[CombatSpawner.enemySide] != null)
		{
			return;
		}
		if (g.drop.droppedId != string.Empty)
		{
			// A droppedId that parses as money goes to the money total instead of the gangster
			// lists.
			if (Money.SuccessMatch(g.drop.droppedId))
			{
				_addedMoney.Add(new Money(g.drop.droppedId));
				return;
			}
			_dropIds.Add(g.drop.droppedId);
			int num = 1;
			// A gangster that drops itself keeps its deck level, while other drops start at 1.
			// Both are capped by maxLevels for the current wave, so level 7 with a cap of 5
			// becomes 5.
			if (g.drop.droppedId == g.Name)
			{
				num = combat.GetCardGangsterFromDeck(g).level;
			}
			if (num > Combat.GetWaveValue(combat.drop.maxLevels, combat.wave))
			{
				num = Combat.GetWaveValue(combat.drop.maxLevels, combat.wave);
			}
			_dropLevels.Add(num);
		}
	}

	public void OnCombatFinished(bool wasVictory, string combatId)
	{
		// Cleared on every finish, including losses, so the previous fight's completed map never
		// carries over.
		mapJustCompleted = null;
		if (!wasVictory)
		{
			return;
		}
		DataCombat dataCombat = (DataCombat)GameManager.instance.database[combatId];
		_addedMoney.Add(dataCombat.rewardMoney);
		_addedXP += dataCombat.rewardXP;
		// Level and XP are captured before the awards are added.
		oldPlayerLevel = GameManager.instance.profile.level;
		oldPlayerXP = GameManager.instance.profile.xp;
		GameManager.instance.profile.AddMoney(AddedMoney, GWalletTransaction.CREDIT_IN_GAME_AWARD, "OnCombatFinished: " + dataCombat.name + ", " + Mode);
		GameManager.instance.profile.AddXP(addedXP);
		GameManager.instance.PlayhavenOnFinishedSpecialDungeon(Mode, House);
		List<string> list = new List<string>();
		for (int i = 0; i < GetDropCharIds().Count; i++)
		{
			DataGangster gangster = GameManager.instance.database[GetDropCharIds()[i]] as DataGangster;
			GameManager.instance.profile.AddGangster(gangster, GetDropCharLevels()[i], 0);
			string item = gangster.id + " (" + GetDropCharLevels()[i] + ")";
			list.Add(item);
		}
		string place = ((House != null) ? House.id : "combatName");
		GameAnalytics.GangsterReward(place, list, GameManager.instance.profile.level);
		if (Mode == CombatRules.CombatMode.PVE && House != null)
		{
			// The status is read before SetProgress, so map completion is checked only when the
			// house was not already DONE.
			bool flag = House.status != CardHouse.STATUS.DONE;
			House.SetProgress(House.fightsForCapture);
			if (flag)
			{
				CheckMapCompletition();
			}
		}
	}

	private void CheckMapCompletition()
	{
		CardMap currentMap = GameManager.instance.GetCurrentMap();
		if (currentMap != null && currentMap.isCompleted)
		{
			GameManager.instance.profile.UpdateMapsStatus();
			GameManager.instance.SaveProgress();
			mapJustCompleted = currentMap;
			GameManager.instance.profile.AddMoney(currentMap.data.reward, GWalletTransaction.CREDIT_IN_GAME_AWARD, "MapCompletion");
			GameAnalytics.MoneyEarned("District_finishing", currentMap.data.reward, GameManager.instance.profile.level, GameManager.instance.profile.money.ToMoney());
		}
	}
}
