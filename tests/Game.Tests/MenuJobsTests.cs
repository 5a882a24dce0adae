using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.Localization;

public class MenuJobsTests
{
	internal static string Window()
	{
		GameObject w = WindowManager.instance.GetCurWindow();
		return w == null ? null : w.name;
	}

	internal static string Run(string script)
	{
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			GameRun.Play(script);
		}
		finally
		{
			Console.SetOut(stdout);
		}
		return log.ToString();
	}

	internal static string PlayerPastTutorial(string script)
	{
		string dir = GameRun.NewPlayer();
		GameRun.Start("frames 5");
		SaveDocumentAsset template = GameManager.instance._initialGameSave;
		template.content = template.content.Replace("\"TutorialStep\": \"StepStart\"", "\"TutorialStep\": \"\"");
		GameRun.Play(("tap buttonTap\nframes 60\n" + script).Trim());
		return dir;
	}

	static void Back()
	{
		GameRun.Play("key Escape\nframes 5");
	}

	[Fact]
	public void MenuButtonsOpenTheirScreensAndBadgesCount()
	{
		PlayerPastTutorial("");
		Assert.Equal("PopupGangsters", Window());
		MenuButtonsController menu = MenuManager.instance.menuButtons;
		Assert.Equal("2", menu.buttonHire.notificator.textValue.Text);
		Assert.Equal("0", menu.buttonGang.notificator.textValue.Text);
		Assert.Null(GameObject.Find("buttonDebug"));
		Assert.Null(GameObject.Find("buttonCheat"));

		string[,] screens = { { "buttonHire", "PopupHire" }, { "buttonStore", "PopupBank" }, { "buttonStuff", "PopupMore" }, { "buttonGang", "PopupGangsters" }, { "buttonFriends", "PopupSimple" } };
		for (int i = 0; i < screens.GetLength(0); i++)
		{
			GameRun.Play("tap " + screens[i, 0] + "/button\nframes 10");
			Assert.Equal(screens[i, 1], Window());
		}
		Assert.Equal(Strings.GetString("IDS_TEXTS_GUEST_RESTRICTION_WARNING"), WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>().textMessage.Text);

		GameRun.Play("tap buttonFight/button\nframes 10");
		Assert.False(GameManager.instance.IsCurrentMapGlobal());
		GameRun.Play("tap buttonMap/button\nframes 10");
		Assert.True(GameManager.instance.IsCurrentMapGlobal());
	}

	[Fact]
	public void SettingsSetVolumesAndNotificationsAndKeepThem()
	{
		string dir = PlayerPastTutorial("tap buttonStuff/button\nframes 5");
		Assert.Equal(1f, SoundUtils.SfxVolume);
		GameRun.Play("tap buttonSFX 0.2\ntap buttonMusic\ntap settings/buttonPN\nframes 5\ntap buttonBack\nframes 5");
		Assert.NotEqual("PopupMore", Window());
		Assert.True(File.Exists(Path.Combine(dir, "persistent", "Prefs.xml")));

		GameRun.Start("frames 60");
		Assert.Equal(0.2f, SoundUtils.SfxVolume, 3);
		Assert.Equal(0.5f, SoundUtils.MusicVolume);
		Assert.False(GameManager.instance.profile.pushNotificationEnable);
	}

	[Fact]
	public void MoreShowsItsPagesLinksAndTheDebugTags()
	{
		PlayerPastTutorial("tap buttonStuff/button\nframes 5\ntap buttonTabHelp/button");
		SpriteText text = GameObject.Find("Container/helpPrefab/text").GetComponent<SpriteText>();
		Assert.Equal(Strings.GetString("IDS_TEXTS_HELP"), text.Text);
		string log = Run("tap buttonPrivacyTerms\ntap buttonMoreGames\ntap buttonTabAbout/button");
		Assert.Contains("Application.OpenURL: " + GameManager.instance.consts.privacyTermsURL, log);
		Assert.Contains("more_games", log);
		string about = text.Text;
		foreach (char c in "1211221")
			GameRun.Play("tap buttonInfo" + c);
		Assert.StartsWith(about, text.Text);
		Assert.Contains(Zenmetor.UnityBuildSystem.BuildInfo.bundleId, text.Text.Substring(about.Length));
	}

	[Fact]
	public void BackKeyClosesTheTopWindowThenAsksToExit()
	{
		PlayerPastTutorial("");
		Assert.Equal("PopupGangsters", Window());
		Back();
		Assert.NotEqual("PopupGangsters", Window());
		for (int i = 0; i < 5 && WindowManager.instance.OpenedWindowCount() > 0; i++)
			Back();
		Back();
		Assert.Equal(AJavaTools.UI.GetString("exit_prompt_message"), WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>().textMessage.Text);
		Back();
		Assert.Equal(0, WindowManager.instance.OpenedWindowCount());
		Assert.False(EngineHost.QuitRequested);
		Back();
		GameRun.Play("tap PopupSimple/buttonLeft\nframes 20");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void NewGameGoesThroughTheTutorialTableToItsEnd()
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 200");
		PlayerProfile profile = GameManager.instance.profile;
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.Equal("StepFight1Intro", Tutorial.GetStepName());
		Assert.Equal("StepStart", Saved());
		Assert.Equal(3, profile.gangstersInventory.Count);
		GameRun.Play("tap nextButton\nframes 5");
		Assert.Equal("StepFight1Tip", Tutorial.GetStepName());
		Until("StepFight1Ok");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);

		Money cash = profile.money.ToMoney();
		GameRun.Play("tap buttonOk\nframes 20");
		Assert.Equal("StepRecruit", Tutorial.GetStepName());
		Assert.Equal("StepRecruitWait", Saved());
		GameRun.Play("tap CardPackView0/buttonHire\nframes 100");
		Assert.Equal(4, profile.gangstersInventory.Count);
		Assert.Equal(cash.ToString(), profile.money.ToMoney().ToString());

		GameRun.Play("tap nextButton\nframes 20");
		Assert.Equal("StepFight3Pick", Tutorial.GetStepName());
		Assert.Equal("StepFight3", Saved());
		GameRun.Play("tap scrollListPartners/mover/CardGangsterView0/buttonSelection/button\ntap buttonAccept\nframes 5");
		Assert.Equal("StepFight3Precombat", Tutorial.GetStepName());
		GameRun.Play("tap PopupPrecombat/buttonFight");
		Until("StepFight3Ok");
		Assert.Equal(CardHouse.STATUS.DONE, profile.houseProgression["House0101"].status);

		GameRun.Play("tap buttonOk\nframes 20");
		Assert.Equal("StepUseFriends", Tutorial.GetStepName());
		Assert.Equal("StepShopWait", Saved());
		GameRun.Play("tap nextButton\nframes 20");
		Assert.Equal("StepGang2Tip", Tutorial.GetStepName());
		Assert.Equal("StepGang2", Saved());
		Assert.Equal(10, profile.money.ToMoney().points);
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap scrollListDeck/mover/CardGangsterView3/buttonSelection/button\nframes 5");
		Assert.Equal("StepEnd", Tutorial.GetStepName());
		Assert.Equal(soft + 500, profile.money.ToMoney().soft);
		GameRun.Play("tap nextButton\nframes 5");
		Assert.True(Tutorial.Completed());
		Assert.Equal("", Saved());

		GameRun.Play("tap buttonFight/button\nframes 60\ntap Geometry0102/button\nframes 30\ntap scrollListPartners/mover/CardGangsterView0/buttonSelection/button\ntap buttonAccept\nframes 5\ntap PopupPrecombat/buttonFight\nframes 200");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
	}

	[Fact]
	public void TheEvolveAndInitiativePartsStartWhenTheirMomentComesAndFinish()
	{
		PlayerPastTutorial("");
		PlayerProfile profile = GameManager.instance.profile;
		profile.AddGangster((DataGangster)GameManager.instance.database["TierGangster01"], 5, 0);
		profile.houseProgression["House0101"].SetStatus(CardHouse.STATUS.DONE);
		profile.houseProgression["House0102"].SetStatus(CardHouse.STATUS.DONE);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Start("frames 60\ntap buttonGang/button\nframes 5");
		profile = GameManager.instance.profile;
		Assert.Equal("StepEvolveTab", Tutorial.GetStepName());
		int soft = profile.money.ToMoney().soft;
		GameRun.Play("tap buttonTabEvolve/button\nframes 5");
		Assert.Equal("StepEvolveFind", Tutorial.GetStepName());
		GameRun.Play("tap scrollListAll/mover/MultiPrefabsController/CardGangsterView0/buttonSelection/button\nframes 5");
		Assert.Equal("StepEvolveMaterial", Tutorial.GetStepName());
		Assert.Equal(soft + 500, profile.money.ToMoney().soft);
		GameRun.Play("tap buttonAction\nframes 200");
		Assert.Equal("StepEvolveScreen", Tutorial.GetStepName());
		Assert.NotNull(profile.gangstersInventory["TierGangster05"]);
		GameRun.Play("tap nextButton\nframes 5");
		Assert.Equal("", Saved());

		GameRun.Play("tap buttonFight/button\nframes 60\ntap Geometry0103/button\nframes 30");
		Assert.Equal("StepInitiativeScreen", Tutorial.GetStepName());
		GameRun.Play("tap nextButton\nframes 5");
		Assert.Equal("PopupPartnersList", Window());
		Assert.True(profile.TutorialInitiativeExplained);
		Assert.Equal("", Saved());
	}

	static string Saved()
	{
		return (string)((SaveObject)SaveDocument.Load(GameManager.SaveFilePath).Root["PlayerProfile"])["TutorialStep"];
	}

	// Plays on until the step; on our turns in a fight each of our gangsters gets an order: a loaded one aims at the
	// weakest uncovered enemy, the others support it, or cover when none is loaded.
	static void Until(string step)
	{
		for (int i = 0; i < 1000 && Tutorial.GetStepName() != step; i++)
		{
			CombatGUI gui = (CombatGUI)UnityEngine.Object.FindObjectOfType(typeof(CombatGUI));
			if (gui != null && gui.bar.buttonNextTurn.button.controlIsEnabled)
				Orders();
			GameRun.Play("frames 10");
		}
		Assert.Equal(step, Tutorial.GetStepName());
	}

	static void Orders()
	{
		Gangster[] all = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(Gangster)), o => (Gangster)o);
		Gangster[] ours = Array.FindAll(all, g => g.SceneSide == CombatSpawner.ourSide && g.Health > 0);
		Gangster ready = Array.Find(ours, g => g.Counters == 0), enemy = null;
		foreach (Gangster g in all)
		{
			if (g.SceneSide == CombatSpawner.enemySide && g.Health > 0 && (enemy == null || (g.Covered ? 1000 : 0) + g.Health < (enemy.Covered ? 1000 : 0) + enemy.Health))
				enemy = g;
		}
		if (enemy == null)
			return;
		foreach (Gangster g in ours)
		{
			string order = g.Counters == 0 ? "buttonAttack/button\ntap ButtonEnemy" + (enemy.SceneId + 1) + "/selectButton/button" : ready != null ? "buttonSupport/button\ntap ButtonChar" + (ready.SceneId + 1) + "/selectButton/button" : "buttonCover/button";
			GameRun.Play("tap ButtonChar" + (g.SceneId + 1) + "/selectButton/button\ntap " + order);
		}
		GameRun.Play("tap buttonNextTurn");
	}
}
