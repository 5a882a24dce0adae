using UnityEngine;
using Xunit;

public class CombatJobsTests
{
	[Fact]
	public void WinADistrictFightByAutoCombatGetTheRewardsAndGoBackToTheMap()
	{
		PlayerProfile profile = Player(10, 1, "Gangster02", "Gangster03", "Gangster04");
		Fight("Geometry0102");
		int energy = profile.energy.value;
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.Equal(energy - 1, profile.energy.value);
		Assert.Equal(4, System.Array.FindAll(Object.FindObjectsOfType(typeof(Gangster)), g => ((Gangster)g).SceneSide == CombatSpawner.ourSide).Length);

		GameRun.Play("tap autoFightButton\nframes 2\ntap PopupSimple/button\nframes 2400");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Equal("Map01", GameManager.instance.GetCurrentMap().id);
		Assert.Equal(12, profile.xp);
		Assert.True(profile.money.ToMoney().soft >= soft + 120);
		Assert.NotNull(Object.FindObjectOfType(typeof(PopupPostCombat)));
		Assert.False(profile.combatSaved);
	}

	[Fact]
	public void OrderCoverEndTheTurnSufferTheEnemyTurnThenForfeit()
	{
		PlayerProfile profile = Player(1, 0);
		Fight("Geometry0101");
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200");
		Gangster ours = Fighter(CombatSpawner.ourSide);
		GameRun.Play("tap ButtonChar1/selectButton/button\nframes 5\ntap buttonCover/button\nframes 30");
		Assert.True(ours.Covered);
		GameRun.Play("tap buttonNextTurn\nframes 400");
		Combat combat = ((CombatRules)Object.FindObjectOfType(typeof(CombatRules))).combat;
		Assert.True(combat.turn >= 2);
		Assert.Equal(CombatSpawner.ourSide, combat.side);
		Assert.True(ours.Health < ours.maxHealth);

		GameRun.Play("tap menuButton\nframes 2\ntap buttonSurrender\nframes 2");
		UIManager.Tap(((PopupSimple)Object.FindObjectOfType(typeof(PopupSimple))).buttonLeft.button.button);
		GameRun.Play("frames 200");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.Null(profile.combatResult);
		Assert.Equal(soft, profile.money.ToMoney().soft);
		Assert.Equal(CardHouse.STATUS.UNLOCKED, profile.houseProgression["House0101"].status);
	}

	[Fact]
	public void ScratchLose()
	{
		var w = new System.IO.StreamWriter("/tmp/j11b/lose.log"); w.AutoFlush = true; System.Console.SetOut(w);
		PlayerProfile profile = Player(1, 2);
		Fight("Geometry0103");
		System.Console.WriteLine("HARD " + profile.money.ToMoney().hard);
		GameRun.Play("tap PopupPrecombat/buttonFight\nframes 200\ntap autoFightButton\nframes 2\ntap PopupSimple/button\nframes 2400");
		System.Console.WriteLine("STATE " + GameManager.instance.currentState);
		foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour))) if (o.name.StartsWith("Popup")) System.Console.WriteLine("OBJ " + o.name+" "+o.GetType()+" "+((MonoBehaviour)o).gameObject.active);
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
