using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GangJobsTests
{
	[Fact]
	public void BrowseSortAndOpenAGangsterToMarkAFavourite()
	{
		string[] ids = Player("TierGangster02@3", "TierGangster07");
		PlayerProfile profile = GameManager.instance.profile;
		GameRun.Play("tap buttonTabAll/button\nframes 5");
		Assert.Equal(profile.gangstersInventory.limit, GameObject.Find("PopupGangsters/pvtContent/scrollListAll").GetComponentsInChildren<CardGangsterView>().Length);
		Assert.Equal(profile.gangstersInventory.Count, Listed("scrollListAll").Length);
		Assert.True(Sorted(g => g.level));
		GameRun.Play("tap buttonFilterAll\nframes 5");
		Assert.Equal("Damage", Window<PopupGangsters>().textFilterAll.Text);
		Assert.True(Sorted(g => g.damage));

		CardGangster card = profile.gangstersInventory[ids[1]];
		Assert.Equal(CardGangster.ATTRIBUTE.NEW, card.attribute);
		Card("scrollListAll", ids[1]);
		Assert.Equal("[#7F8A90]Skill [#FFFFFF]Shield", Window<PopupGangsterInfoBig>().textSkill.Text);
		Assert.Equal(CardGangster.ATTRIBUTE.NONE, card.attribute);
		GameRun.Play("tap buttonFav\nframes 5");
		Assert.Equal(CardGangster.ATTRIBUTE.FAV, card.attribute);

		GameRun.Start("frames 60");
		Assert.Equal(CardGangster.ATTRIBUTE.FAV, GameManager.instance.profile.gangstersInventory[ids[1]].attribute);
		Assert.Equal(CardGangster.ATTRIBUTE.NEW, GameManager.instance.profile.gangstersInventory[ids[0]].attribute);
	}

	[Fact]
	public void SetTheDeckWithinItsCostSwapTheLeaderAndClearTheCrew()
	{
		string[] ids = Player("TierGangster02", "TierGangster07", "TierGangster08", "TierGangster07");
		PlayerProfile profile = GameManager.instance.profile;
		GameRun.Play("tap buttonClearHand\nframes 5");
		Slot(0, ids[0]);
		Slot(1, ids[1]);
		Slot(2, ids[2]);
		Assert.Equal(CardGangster.ATTRIBUTE.NONE, profile.gangstersInventory[ids[1]].attribute);
		Slot(3, ids[3]);
		Assert.Equal(new string[] { ids[0], ids[1], ids[2], null }, Deck(profile));
		Assert.Equal("Your deck cost cannot be more than " + profile.deckCost + ".", Window<PopupSimple>().textMessage.Text);
		GameRun.Play("tap PopupSimple/button\nframes 5");

		Slot(0, ids[1]);
		Assert.Equal(new string[] { ids[1], ids[0], ids[2], null }, Deck(profile));
		GameRun.Play("tap buttonClearHand\nframes 5");
		Assert.Equal(new string[] { ids[1], null, null, null }, Deck(profile));

		GameRun.Start("frames 60");
		Assert.Equal(new string[] { ids[1], null, null, null }, Deck(GameManager.instance.profile));
	}

	[Fact]
	public void TrainAGangsterByFeedingItCards()
	{
		string[] ids = Player("TierGangster04", "TierGangster04", "TierGangster04", "TierGangster04", "TierGangster04", "TierGangster04");
		// named (a guest scores no event points), then back with the server's clock in the 2037 gang XP event
		GameRun.Play("tap buttonBack\nframes 30\ntap buttonLeft\nframes 5\ntap ButtonChangeName\nframes 5\ntap buttonLeft\nframes 5\ntype textInputField trainer\ntap buttonStart\nframes 30");
		string server = Environment.GetEnvironmentVariable("GAMESPY_STANDIN_DATA");
		File.WriteAllText(server, File.ReadAllText(server).Replace("\"ClockOffsetSeconds\":0", "\"ClockOffsetSeconds\":" + (int)(new DateTime(2037, 1, 10) - DateTime.UtcNow).TotalSeconds));
		GameRun.Start("frames 60");
		PlayerProfile profile = GameManager.instance.profile;
		int soft = profile.money.ToMoney().soft;
		int count = profile.gangstersInventory.Count;
		GameRun.Play("tap buttonTabTrain/button\nframes 5");
		Card("scrollListAll", ids[0]);
		for (int i = 1; i < ids.Length; i++)
			Card("scrollList", ids[i]);
		Assert.EndsWith(" 100", Window<PopupGangsters>().buttonAction.content.GetComponent<SpriteText>().Text);
		GameRun.Play("tap buttonAction\nframes 200");

		// 5 feeders of its colour and skill: 5 x 20 XP x 1.5 = 40 + 80 + 30 XP, skill chance 5 x 20%, price 20s x level 1 x 5
		CardGangster trained = profile.gangstersInventory[ids[0]];
		Assert.Equal(3, trained.level);
		Assert.Equal(30f, trained.xp);
		Assert.Equal(2, trained.abilityLevel);
		Assert.Equal(soft - 100, profile.money.ToMoney().soft);
		Assert.Equal(count - 5, profile.gangstersInventory.Count);
		Assert.NotNull(Window<PopupGangsterInfo>());
		Assert.Equal(15, GameSpyObject.Instance.LBProfile.GetCurrentEventScore().ScoreValue); // 150 XP x 0.1 during the gang XP event
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		Assert.Contains("\"event_score_2\":\"15\"", File.ReadAllText(server));
	}

	[Fact]
	public void EvolveAGangsterAtItsTopLevelWithItsMaterials()
	{
		string[] ids = Player("TierGangster01@5", "EvoMaterial01", "EvoMaterial01");
		PlayerProfile profile = GameManager.instance.profile;
		Slot(0, ids[0]);
		int soft = profile.money.ToMoney().soft;
		List<CardGangster> before = new List<CardGangster>(profile.gangstersInventory);
		GameRun.Play("tap buttonTabEvolve/button\nframes 5");
		Card("scrollListAll", ids[0]);
		Assert.Equal(new string[] { ids[1], ids[2] }, Listed("scrollList"));
		GameRun.Play("tap buttonAction\nframes 200");

		CardGangster evolved = profile.gangsterDeck.GetLeader();
		Assert.Equal("TierGangster05", evolved.data.id);
		Assert.DoesNotContain(evolved, before);
		Assert.Null(profile.gangstersInventory[ids[0]]);
		Assert.Null(profile.gangstersInventory[ids[1]]);
		Assert.Null(profile.gangstersInventory[ids[2]]);
		Assert.Equal(before.Count - 2, profile.gangstersInventory.Count);
		Assert.Equal(soft - 500, profile.money.ToMoney().soft);
		Assert.Equal("Big Tony", Window<PopupGangsterInfoBig>().textName.Text);
		GameRun.Play("tap buttonFav\nframes 5");
		Assert.Equal(CardGangster.ATTRIBUTE.FAV, evolved.attribute);
	}

	[Fact]
	public void TrainingBeyondThePurseEvolvingBelowTheTopLevelAndSellingTheLeaderAreRefused()
	{
		string[] ids = Player("TierGangster07@19", "TierGangster02", "TierGangster03", "TierGangster01", "EvoMaterial01", "EvoMaterial01");
		PlayerProfile profile = GameManager.instance.profile;
		int soft = profile.money.ToMoney().soft;
		int count = profile.gangstersInventory.Count;
		GameRun.Play("tap buttonTabTrain/button\nframes 5");
		Card("scrollListAll", ids[0]);
		Card("scrollList", ids[1]);
		Card("scrollList", ids[2]);
		GameRun.Play("tap buttonAction\nframes 5");
		Assert.NotNull(Window<PopupNotEnoughCash>());
		Assert.Equal(19, profile.gangstersInventory[ids[0]].level);
		GameRun.Play("tap PopupNotEnoughCash/buttonCancel\nframes 5");

		GameRun.Play("tap buttonTabEvolve/button\nframes 5");
		Card("scrollListAll", ids[3]);
		GameRun.Play("tap buttonAction\nframes 5");
		Assert.Equal("Cannot evolve", Window<PopupSimple>().textTitle.Text);
		GameRun.Play("tap PopupSimple/button\nframes 5");

		GameRun.Play("tap buttonTabSell/button\nframes 5");
		Card("scrollList", profile.gangsterDeck.GetLeader().id);
		GameRun.Play("tap buttonAction\nframes 5");
		Assert.NotNull(Window<PopupGangsters>());
		Assert.Equal(soft, profile.money.ToMoney().soft);
		Assert.Equal(count, profile.gangstersInventory.Count);
	}

	[Fact]
	public void SellGangstersForSoftMoney()
	{
		string[] ids = Player("TierGangster07@3", "TierGangster02");
		PlayerProfile profile = GameManager.instance.profile;
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap buttonTabSell/button\nframes 5");
		Assert.Contains("no such command or control", MenuJobsTests.Run("tap buttonClearHand"));
		Card("scrollList", ids[0]);
		Card("scrollList", ids[1]);
		GameRun.Play("tap buttonAction\nframes 5\ntap PopupSimple/buttonLeft\nframes 5");

		Assert.Null(profile.gangstersInventory[ids[0]]);
		Assert.Null(profile.gangstersInventory[ids[1]]);
		Assert.Equal(soft + 240 + 50, profile.money.ToMoney().soft); // 200s x (1 + 2 levels x 10%), 50s
	}

	[Fact]
	public void BuyGangSlotsForHardMoneyThenGoToTheMiniBank()
	{
		Player();
		PlayerProfile profile = GameManager.instance.profile;
		int limit = profile.gangstersInventory.limit;
		int hard = profile.money.ToMoney().hard;
		GameRun.Play("tap buttonTabAll/button\nframes 5\ntap buttonAddMoreSlots\nframes 5\ntap PopupSimple/buttonClose\nframes 5");
		Assert.Equal(new[] { limit, hard }, new[] { profile.gangstersInventory.limit, profile.money.ToMoney().hard });
		Assert.NotNull(Window<PopupGangsters>());
		GameRun.Play("tap buttonAddMoreSlots\nframes 5\ntap PopupSimple/button\nframes 90");
		Assert.Equal(limit + 5, profile.gangstersInventory.limit);
		Assert.Equal(hard - 20, profile.money.ToMoney().hard);
		Assert.Equal(limit + 5, GameObject.Find("PopupGangsters/pvtContent/scrollListAll").GetComponentsInChildren<CardGangsterView>().Length);

		GameRun.Play("tap buttonAddMoreSlots\nframes 5\ntap PopupSimple/button\nframes 5");
		Assert.Equal(limit + 5, profile.gangstersInventory.limit);
		Assert.NotNull(Window<PopupBankMini>());
	}

	// A returning player past the tutorial, given gangsters ("id@level") as the game's rewards give them; the game opens the
	// gang screen. Returns the given cards' ids.
	static string[] Player(params string[] gangsters)
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 60");
		PlayerProfile profile = GameManager.instance.profile;
		profile.Tutorialstep = string.Empty;
		profile.TutorialEvolveMaterial = "EvoMaterial01 ";
		string[] ids = new string[gangsters.Length];
		for (int i = 0; i < gangsters.Length; i++)
		{
			string[] card = gangsters[i].Split('@');
			ids[i] = profile.AddGangster((DataGangster)GameManager.instance.database[card[0]], card.Length > 1 ? int.Parse(card[1]) : 1, 0).id;
		}
		GameManager.instance.SaveProgress();
		GameRun.Start("frames 60");
		Assert.NotNull(Window<PopupGangsters>());
		return ids;
	}

	static bool Sorted(Func<CardGangster, float> stat)
	{
		string[] ids = Listed("scrollListAll");
		for (int i = 1; i < ids.Length; i++)
		{
			if (stat(GameManager.instance.profile.gangstersInventory[ids[i - 1]]) < stat(GameManager.instance.profile.gangstersInventory[ids[i]]))
				return false;
		}
		return true;
	}

	static void Slot(int slot, string id)
	{
		GameRun.Play("tap scrollListDeck/mover/CardGangsterView" + slot + "/buttonSelection/button\nframes 5");
		Card("scrollListAll", id);
	}

	static string[] Deck(PlayerProfile profile)
	{
		string[] ids = new string[GangsterDeck.PLAYER_DECK_SIZE];
		for (int i = 0; i < ids.Length; i++)
			ids[i] = profile.gangsterDeck[i] == null ? null : profile.gangsterDeck[i].id;
		return ids;
	}

	static T Window<T>() where T : Component
	{
		return WindowManager.instance.GetCurWindow().GetComponent<T>();
	}

	static string[] Listed(string list)
	{
		List<string> ids = new List<string>();
		foreach (CardGangsterView view in GameObject.Find("PopupGangsters/pvtContent/" + list).GetComponentsInChildren<CardGangsterView>())
		{
			if (view.card != null)
				ids.Add(view.card.id);
		}
		return ids.ToArray();
	}

	static void Card(string list, string id)
	{
		foreach (CardGangsterView view in GameObject.Find("PopupGangsters/pvtContent/" + list).GetComponentsInChildren<CardGangsterView>())
		{
			if (view.card != null && view.card.id == id)
				UIManager.Tap(view.buttonSelection.button);
		}
		GameRun.Play("frames 20");
	}
}
