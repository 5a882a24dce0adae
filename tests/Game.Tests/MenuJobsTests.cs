using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.Localization;

public class MenuJobsTests
{
	static string Window()
	{
		GameObject w = WindowManager.instance.GetCurWindow();
		return w == null ? null : w.name;
	}

	static string Run(string script)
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

	static string PlayerPastTutorial(string script)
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
		Input.PressKey(KeyCode.Escape);
		GameRun.Play("frames 5");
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
		GameRun.Play("tap buttonSFX\ntap buttonMusic\ntap settings/buttonPN\nframes 5\ntap buttonBack\nframes 5");
		Assert.NotEqual("PopupMore", Window());
		Assert.True(File.Exists(Path.Combine(dir, "persistent", "Prefs.xml")));

		GameRun.Start("frames 60");
		Assert.Equal(0.5f, SoundUtils.SfxVolume);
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
		Assert.Contains(AJavaTools.Properties.GetFlurryKey(), text.Text.Substring(about.Length));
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
	public void NewGameStartsTheTutorialInItsScriptedFirstCombat()
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 200");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.Equal("StepFight1Intro", Tutorial.GetStepName());
		Assert.Equal("StepStart", (string)((SaveObject)SaveDocument.Load(GameManager.SaveFilePath).Root["PlayerProfile"])["TutorialStep"]);
		Assert.Equal(3, GameManager.instance.profile.gangstersInventory.Count);
		GameRun.Play("tap nextButton\nframes 5");
		Assert.Equal("StepFight1Tip", Tutorial.GetStepName());
	}
}
