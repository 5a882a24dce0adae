using UnityEngine;
using Xunit;

public class CombatJobsTests
{
	[Fact]
	public void WinADistrictFightByAutoCombatGetTheRewardsAndGoBackToTheMap()
	{
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		PlayerProfile profile = Player(10, 1, "TierGangster02", "TierGangster03", "TierGangster04");
		profile.houseProgression["House0103"].SetStatus(CardHouse.STATUS.DONE);
		profile.AddXP(40);
		Fight("Geometry0102");
		int energy = profile.energy.value;
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.Equal(energy - 1, profile.energy.value);
		Assert.Equal(4, System.Array.FindAll(Object.FindObjectsOfType(typeof(Gangster)), g => ((Gangster)g).SceneSide == CombatSpawner.ourSide).Length);
		Assert.Equal(Fighter(CombatSpawner.ourSide).maxHealth, Fighter(CombatSpawner.ourSide).Health);

		Combat combat = ((CombatRules)Object.FindObjectOfType(typeof(CombatRules))).combat;
		GameRun.Play("tap autoFightButton\nframes 2\ntap PopupSimple/button");
		int wave = -1, side = -1;
		for (int i = 0; i < 3000 && GameManager.instance.currentState == GameManager.State.COMBAT; i++)
		{
			GameRun.Play("frames 1");
			if (combat.turn != 0 || combat.IsLoading() || combat.WaitsRunners())
				continue;
			if (wave != combat.wave)
				side = combat.side;
			wave = combat.wave;
			Assert.Equal(side, combat.side);
		}
		Assert.Equal(1, wave);
		GameRun.Play("frames 3000");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Equal("MapGlobal", GameManager.instance.GetCurrentMap().id);
		Assert.Equal(new[] { 2, 2 }, new[] { profile.level, profile.xp });
		Assert.True(profile.money.ToMoney().soft >= soft + 120 + 500);
		Assert.Equal(CardHouse.STATUS.DONE, profile.houseProgression["House0102"].status);
		Assert.Equal(CardMap.STATUS.UNLOCKED, profile.mapProgress["Map02"].status);
		Assert.Contains("PVE_FIGHT_COMPLETED [Mission, Combat0002", log.ToString());
		Assert.Equal("PopupRankUp", WindowManager.instance.GetCurWindow().name);
		Assert.NotNull(Object.FindObjectOfType(typeof(PopupPostCombat)));
		Assert.False(profile.combatSaved);
	}

	[Fact]
	public void ADistrictCaptureWithoutARankUpGoesOnToTheMapByOk()
	{
		PlayerProfile profile = Player(10, 1, "TierGangster02", "TierGangster03", "TierGangster04");
		profile.houseProgression["House0103"].SetStatus(CardHouse.STATUS.DONE);
		Fight("Geometry0102");
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200\ntap autoFightButton\nframes 2\ntap PopupSimple/button\nframes 6000");
		Assert.Equal(CardMap.STATUS.UNLOCKED, profile.mapProgress["Map02"].status);
		Assert.Equal(1, profile.level);

		GameRun.Play("tap PopupPostCombat/buttonOk\nframes 10");
		Assert.Null(profile.combatResult);
		Assert.Equal("Enjoying the game?", WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>().textTitle.Text);
		GameRun.Play("tap PopupSimple/buttonRight\nframes 10");
		Assert.Null(WindowManager.instance.GetCurWindow());
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
	}

	[Fact]
	public void OrderCoverEndTheTurnSufferTheEnemyTurnThenForfeit()
	{
		PlayerProfile profile = Player(1, 0);
		Fight("Geometry0101");
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200");
		Assert.Null(GameObject.Find("buttonAttack"));
		Gangster ours = Fighter(CombatSpawner.ourSide);
		GameRun.Play("tap ButtonChar1/selectButton/button\nframes 5\ntap buttonCover/button\nframes 30");
		Assert.True(ours.Covered);
		GameRun.Play("tap buttonNextTurn\nframes 400");
		Combat combat = ((CombatRules)Object.FindObjectOfType(typeof(CombatRules))).combat;
		Assert.True(combat.turn >= 2);
		Assert.Equal(CombatSpawner.ourSide, combat.side);
		Assert.True(Fighter(CombatSpawner.enemySide).Covered);

		GameRun.Play("tap menuButton\nframes 2\ntap buttonSurrender\nframes 2");
		UIManager.Tap(((PopupSimple)Object.FindObjectOfType(typeof(PopupSimple))).buttonLeft.button.button);
		GameRun.Play("frames 200");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Null(profile.combatResult);
		Assert.Equal(soft, profile.money.ToMoney().soft);
		Assert.Equal(CardHouse.STATUS.UNLOCKED, profile.houseProgression["House0101"].status);

		GameManager.instance.SpendEnergy(profile.energy.value);
		GameRun.Play("tap Geometry0101/button\nframes 5");
		Assert.NotNull(Object.FindObjectOfType(typeof(PopupAddEnergy)));
	}

	[Fact]
	public void LoseReviveForHardCurrencyUntilTheCashRunsOutThenRefuse()
	{
		PlayerProfile profile = Player(1, 0);
		Fight("Geometry0101");
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200");
		int cost = Helpers.GetReviveCost().hard;
		for (int hard = profile.money.ToMoney().hard; hard >= cost; hard -= cost)
		{
			Lose();
			Answer(true);
			GameRun.Play("frames 200");
			Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
			Assert.Equal(hard - cost, profile.money.ToMoney().hard);
			Assert.True(Fighter(CombatSpawner.ourSide).Health > 1);
		}
		Lose();
		Answer(true);
		Assert.NotNull(Object.FindObjectOfType(typeof(PopupBankMini)));
		GameRun.Play("tap PopupBankMini/buttonClose\nframes 5");
		Answer(false);
		GameRun.Play("frames 300");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Null(profile.combatResult);
		Assert.Equal(CardHouse.STATUS.UNLOCKED, profile.houseProgression["House0101"].status);
	}

	[Fact]
	public void AnInterruptedFightIsSavedAndResumedAtTheNextStart()
	{
		PlayerProfile profile = Player(1, 0);
		Fight("Geometry0101");
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200\ntap buttonNextTurn\nframes 400");
		Combat combat = ((CombatRules)Object.FindObjectOfType(typeof(CombatRules))).combat;
		int turn = combat.turn;
		float health = Fighter(CombatSpawner.ourSide).Health;
		int energy = profile.energy.value;
		Assert.True(profile.combatSaved);

		GameRun.Start("frames 300");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		combat = ((CombatRules)Object.FindObjectOfType(typeof(CombatRules))).combat;
		Assert.Equal(turn, combat.turn);
		Assert.Equal(CombatSpawner.ourSide, combat.side);
		Assert.Equal(health, Fighter(CombatSpawner.ourSide).Health);
		Assert.Equal(energy, GameManager.instance.profile.energy.value);
	}

	[Fact]
	public void GlobalMapShowsTheDistrictsTheirProgressAndASpecialMapAndInvadeOpensADistrict()
	{
		PlayerProfile profile = Player(1, 3);
		profile.firstStartupTime = profile.firstStartupTime.AddHours(-25);
		GameRun.Play("tap buttonFight/button\nframes 60\ntap buttonBack\nframes 10\ntap buttonBack\nframes 60");
		Assert.Equal("MapGlobal", GameManager.instance.GetCurrentMap().id);
		Assert.Equal(new[] { CardMap.STATUS.UNLOCKED, CardMap.STATUS.NEXT, CardMap.STATUS.SPECIAL }, new[] { profile.mapProgress["Map02"].status, profile.mapProgress["Map03"].status, profile.mapProgress["MapSpecialWeekly"].status });
		Assert.NotNull(GameObject.Find("GlobalMap/District02").GetComponentInChildren<DistrictStatus>());
		Assert.Null(GameObject.Find("GlobalMap/District03").GetComponentInChildren<DistrictStatus>());

		GameRun.Play("tap buttonSpecialMapPrefab/button\nframes 10");
		Assert.Equal("PopupSpecialMap", WindowManager.instance.GetCurWindow().name);
		GameRun.Play("key Escape\nframes 5\ntap buttonSpecialMapPrefab/button#2\nframes 10");
		Assert.Equal("PopupSpecialEvoMap", WindowManager.instance.GetCurWindow().name);
		GameRun.Play("tap PopupSpecialEvoMap/buttonClose\nframes 10\ntap District03\nframes 10");
		Assert.Null(WindowManager.instance.GetCurWindow());
		GameRun.Play("tap District02\nframes 10");
		Assert.Equal("PopupMapProgression", WindowManager.instance.GetCurWindow().name);
		GameRun.Play("tap PopupMapProgression/buttonInvade\nframes 60");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Equal("Map02", GameManager.instance.GetCurrentMap().id);
		Assert.NotNull(GameObject.Find("Map/Geometry0201"));
	}

	static void Lose()
	{
		Fighter(CombatSpawner.ourSide).Health = 1;
		GameRun.Play("tap buttonNextTurn\nframes 100\ntap buttonNextTurn\nframes 100\ntap buttonNextTurn\nframes 200");
		Assert.NotNull(WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>());
	}

	static void Answer(bool yes)
	{
		PopupSimple popup = WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>();
		UIManager.Tap((yes ? popup.buttonLeft : popup.buttonRight).button.button);
		GameRun.Play("frames 5");
	}

	static Gangster Fighter(int side)
	{
		foreach (Gangster g in Object.FindObjectsOfType(typeof(Gangster)))
		{
			if (g.SceneSide == side)
				return g;
		}
		return null;
	}

	static PlayerProfile Player(int level, int captured, params string[] gangsters)
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 60");
		PlayerProfile profile = GameManager.instance.profile;
		profile.Tutorialstep = string.Empty;
		profile.combatSaved = false;
		profile.gangsterDeck.RemoveCrewItems();
		for (int i = 0; i < gangsters.Length; i++)
			profile.gangsterDeck[i + 1] = profile.AddGangster((DataGangster)GameManager.instance.database[gangsters[i]], level, 0);
		for (int i = 1; i <= captured; i++)
			profile.houseProgression["House010" + i].SetStatus(CardHouse.STATUS.DONE);
		GameManager.instance.SaveProgress();
		GameRun.Start("frames 60\ntap buttonBack\nframes 30");
		return GameManager.instance.profile;
	}

	static void Fight(string building)
	{
		GameRun.Play("tap buttonFight/button\nframes 60\ntap " + building + "/button\nframes 30");
		((PopupPartnersList)Object.FindObjectOfType(typeof(PopupPartnersList))).OnAccept();
		GameRun.Play("frames 10");
	}
}
