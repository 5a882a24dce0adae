using UnityEngine;
using Xunit;
using Zenmetor.Localization;

public class HostJobsTests
{
	[Fact]
	public void BackOnTheConnectingScreenAsksToExitByANativeAlert()
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5");
		string log = MenuJobsTests.Run("look\nkey Escape\nframes 5\nalert 2\nframes 5");
		Assert.Contains("Host: control GameManager/UICamera/PopupConnection/buttonTap", log);
		Assert.Contains("Alert: " + Strings.GetString("exit_prompt_title") + " | " + Strings.GetString("exit_prompt_message"), log);
		Assert.False(EngineHost.QuitRequested);
		GameRun.Play("key Escape\nframes 5\nalert 1");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void TheFirstMapAsksOnceToSignInToPlayGames()
	{
		MenuJobsTests.PlayerPastTutorial("");
		Assert.Contains("onPGSClick", MenuJobsTests.Run("alert 1\nframes 5"));
		GameRun.Start("frames 60");
		Assert.Contains("Host: alert 1 (no alert)", MenuJobsTests.Run("alert 1"));
	}

	[Fact]
	public void LongPressOnACardShowsItsDetailsInTheDeckAndEveryList()
	{
		MenuJobsTests.PlayerPastTutorial("hold scrollListDeck/mover/CardGangsterView0/buttonSelection/button\nframes 5");
		Assert.Equal("PopupGangsterInfoBig", MenuJobsTests.Window());
		foreach (string tab in new string[] { "Train/button\nframes 5\nhold scrollListAll/mover/MultiPrefabsController", "Evolve/button\nframes 5\nhold scrollListAll/mover/MultiPrefabsController", "Sell/button\nframes 5\nhold scrollList/mover" })
		{
			GameRun.Play("key Escape\nframes 5\ntap buttonTab" + tab + "/CardGangsterView0/buttonSelection/button\nframes 5");
			Assert.Equal("PopupGangsterInfoBig", MenuJobsTests.Window());
		}
		GameRun.Play("key Escape\nframes 5\ntap scrollList/mover/CardGangsterView0/buttonSelection/button\nframes 5");
		Assert.Equal("PopupGangsters", MenuJobsTests.Window());
	}

	[Fact]
	public void WithoutNetworkTheBankWarnsAndRequestsFailToTheErrorScreens()
	{
		MenuJobsTests.PlayerPastTutorial("tap buttonBack\nframes 5\nnetwork off\ntap buttonStore/button\nframes 5");
		Assert.Equal(Strings.GetString("IDS_TEXTS_INTERNET_DISABLED"), AccountJobsTests.ShownPopup().textMessage.Text);
		GameRun.Play("tap PopupSimple/button\nframes 5\nnetwork on\ntap buttonStore/button\nframes 5\nnetwork off\nframes 5");
		Assert.Equal(Strings.GetString("IDS_TEXTS_INTERNET_DISABLED_ON_RESUME"), AccountJobsTests.ShownPopup().textMessage.Text);
		GameRun.Play("tap PopupSimple/button\nframes 5");
		Assert.Null(WindowManager.instance.GetShownWindow("PopupBank"));

		string log = MenuJobsTests.Run("tap buttonFriends/button\nframes 5\ntap PopupSimple/buttonLeft\nframes 5\ntype textInputField BOSS\ntap buttonStart\nframes 30");
		Assert.StartsWith(Strings.GetString("IDS_TEXTS_NETWORK_ERROR_GENERAL"), AccountJobsTests.ShownPopup().textMessage.Text);
		Assert.Contains("ignore failure with Zenmetor.GameSpy.FindUserByNickRequest", log);
		log = MenuJobsTests.Run("tap PopupSimple/button\nframes 5\npause\nresume\nframes 30");
		Assert.Equal(6, log.Split("RQ: retry request Zenmetor.GameSpy.ServerTimeRequest").Length - 1);
		Assert.StartsWith(Strings.GetString("IDS_TEXTS_NETWORK_ERROR_LOADING_SCREEN") + "\n", AccountJobsTests.ShownPopup().textMessage.Text);
		GameRun.Play("network on\ntap PopupSimple/buttonLeft\nframes 5");
		Assert.True(EngineHost.QuitRequested);
	}
}
