using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AccountJobsTests
{
	const string NewAccount = "frames 5\ntap buttonTap\nframes 60";

	static void PlayerOnTheMap(string dir)
	{
		GameRun.UsePlayer(dir);
		GameRun.Start(NewAccount);
		GameManager.instance.profile.Tutorialstep = string.Empty;
		GameManager.instance.SaveProgressImmediately();
		GameRun.Start("frames 60\ntap buttonBack\nframes 30\ntap buttonLeft\nframes 5");
	}

	static string ServerData()
	{
		return Environment.GetEnvironmentVariable("GAMESPY_STANDIN_DATA");
	}

	static void EditServer(string from, string to)
	{
		string data = File.ReadAllText(ServerData());
		Assert.Contains(from, data);
		File.WriteAllText(ServerData(), data.Replace(from, to));
	}

	internal static PopupSimple ShownPopup()
	{
		GameObject popup = WindowManager.instance.GetShownSimplePopup();
		return popup != null ? popup.GetComponent<PopupSimple>() : null;
	}

	static void SeedLogins(int seed)
	{
		typeof(PopupLogin).GetField("_random", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameSpyObject.Instance.LoginManager, new System.Random(seed));
	}

	[Fact]
	public void NickAlreadyInUseIsRegeneratedAndRetried()
	{
		string dir = GameRun.NewPlayer();
		GameRun.Start("frames 5");
		SeedLogins(7);
		GameRun.Play("tap buttonTap\nframes 60");
		string taken = GameManager.instance.profile.gamespyLogin;

		GameRun.UsePlayer(Path.Combine(dir, "second"));
		GameRun.Start("frames 5");
		SeedLogins(7);
		GameRun.Play("tap buttonTap\nframes 60");
		Assert.Equal(PopupLogin.AuthState.STATE_DONE, GameSpyObject.Instance.LoginManager.State());
		Assert.NotEqual(taken, GameManager.instance.profile.gamespyLogin);
		Assert.Contains("\"Nick\":\"" + GameManager.instance.profile.gamespyLogin + "\"", File.ReadAllText(ServerData()));
	}

	[Fact]
	public void BannedPlayerGetsTheCriticalErrorScreen()
	{
		GameRun.NewPlayer();
		GameRun.Start(NewAccount);
		EditServer("\"player_name\":\"GUEST\"", "\"player_name\":\"GUEST\",\"is_banned\":\"true\"");

		GameRun.Start("frames 60");
		Assert.Equal(GameManager.State.INTRO, GameManager.instance.currentState);
		Assert.StartsWith("Your account is blocked for suspicious activity.\nError code: 1500", ShownPopup().textMessage.Text);
	}

	[Fact]
	public void FailedFirstSaveShowsTheCriticalErrorScreen()
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 8");
		Assert.Equal(PopupLogin.AuthState.WRITING_SAVE_DATA, GameSpyObject.Instance.LoginManager.State());
		File.WriteAllText(ServerData(), Regex.Replace(File.ReadAllText(ServerData()), "\"Tickets\":{[^}]*}", "\"Tickets\":{}"));
		GameRun.Play("frames 5");
		Assert.StartsWith("A network error stopped the game. It will restart.\nError code: 17", ShownPopup().textMessage.Text);
	}

	[Fact]
	public void RefusedStoredTokenBringsTheLoginScreenBack()
	{
		GameRun.NewPlayer();
		GameRun.Start(NewAccount);
		string login = GameManager.instance.profile.gamespyLogin;
		EditServer("\"Nick\":\"" + login + "\"", "\"Nick\":\"GONE\"");
		GameRun.Start("frames 60");
		PopupToken popup = WindowManager.instance.GetShownWindow("PopupToken").GetComponent<PopupToken>();
		Assert.Equal("This token does not exist.", popup.errorLabel.Text);
		GameRun.Play("tap buttonClose\nframes 5\ntap buttonTap\nframes 60");
		Assert.Equal(PopupLogin.AuthState.STATE_DONE, GameSpyObject.Instance.LoginManager.State());
		Assert.NotEqual(login, GameManager.instance.profile.gamespyLogin);
	}

	[Fact]
	public void TypedTokenRestoresItsSaveAndAnUnknownOneBringsTheLoginScreenBack()
	{
		string dir = GameRun.NewPlayer();
		GameRun.Start(NewAccount);
		string token = GameManager.instance.profile.gamespyLogin;
		GameManager.instance.profile.AddMoneySoft(777, false, "test");
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		int soft = GameManager.instance.profile.money.ToMoney().soft;

		GameRun.UsePlayer(Path.Combine(dir, "device2"));
		GameRun.Start("frames 5\ntap buttonLogin\nframes 5\ntype textInputField " + token.ToLower() + "\ntap buttonStart\nframes 90");
		Assert.Equal(PopupLogin.AuthState.STATE_DONE, GameSpyObject.Instance.LoginManager.State());
		Assert.Equal(token, GameManager.instance.profile.gamespyLogin);
		Assert.Equal(soft, GameManager.instance.profile.money.ToMoney().soft);

		GameRun.UsePlayer(Path.Combine(dir, "device3"));
		GameRun.Start("frames 5\ntap buttonLogin\nframes 5\ntype textInputField NONE-NONE\ntap buttonStart\nframes 30");
		Assert.Equal(GameManager.State.INTRO, GameManager.instance.currentState);
		PopupToken popup = WindowManager.instance.GetShownWindow("PopupToken").GetComponent<PopupToken>();
		Assert.Equal("This token does not exist.", popup.errorLabel.Text);
		Assert.Equal(PopupLogin.AuthState.CREATE_USER, GameSpyObject.Instance.LoginManager.State());
	}

	[Fact]
	public void UniqueNameIsCheckedOnTheServerAndWrittenWithItsReward()
	{
		string chooseName = "tap ButtonChangeName\nframes 5\ntap buttonLeft\nframes 5";
		string dir = GameRun.NewPlayer();
		PlayerOnTheMap(dir);
		GameRun.Play(chooseName);
		int hard = GameManager.instance.profile.money.ToMoney().hard;
		GameRun.Play("type textInputField boss\ntap buttonStart\nframes 30");
		Assert.Equal("BOSS", GameManager.instance.profile.gamespyNickname);
		Assert.True(GameManager.instance.profile.money.ToMoney().hard > hard);
		Assert.Contains("\"player_name\":\"BOSS\"", File.ReadAllText(ServerData()));
		Assert.StartsWith("Your name is set.", ShownPopup().textMessage.Text);

		PlayerOnTheMap(Path.Combine(dir, "second"));
		GameRun.Play(chooseName + "\ntap buttonStart\nframes 5");
		PopupCreateName popup = WindowManager.instance.GetShownWindow("PopupCreateName").GetComponent<PopupCreateName>();
		Assert.Equal("This name is too short.", popup.errorLabel.Text);
		GameRun.Play("type textInputField boss\ntap buttonStart\nframes 30");
		Assert.Equal("GUEST", GameManager.instance.profile.gamespyNickname);
		Assert.Equal("This name is taken.", popup.errorLabel.Text);
		Assert.StartsWith("BOSS", popup.textInputField.Text);
	}

	[Fact]
	public void SaveUploadsInFourPartsWithThePublicColumnsAndPrefsComeBack()
	{
		PlayerOnTheMap(GameRun.NewPlayer());
		DataGangster gangster = GameManager.instance.database.GetItemListByType<DataGangster>()[0];
		for (int i = 0; i < 100; i++)
			GameManager.instance.profile.AddGangster(gangster);
		GameManager.instance.SaveProgress();
		GameRun.Play("frames 1400");
		string data = File.ReadAllText(ServerData());
		MemoryStream save = new MemoryStream();
		foreach (string field in GameSpyConsts.SAVE_FIELDS)
		{
			string part = data.Substring(data.IndexOf("\"" + field + "\":\"") + field.Length + 4);
			save.Write(Convert.FromBase64String(part.Substring(0, part.IndexOf('"'))));
		}
		Assert.True(save.Length > GameSpyConsts.MAX_DATA_SIZE);
		Assert.Equal(File.ReadAllBytes(GameManager.SaveFilePath + ".bin"), save.ToArray());
		Assert.Contains("\"contested_soft\":\"" + GameManager.instance.profile.money.ToMoney().soft + "\"", data);
		Assert.Contains("\"leader_id\":\"" + GameManager.instance.profile.gangsterDeck.GetLeader().data.id + "\"", data);

		GameManager.instance.profile.prefs.wasAutoCombatTutorial = true;
		GameManager.instance.SavePreferences();
		GameRun.Start("frames 5");
		Assert.True(GameManager.instance.profile.prefs.wasAutoCombatTutorial);
	}

	[Fact]
	public void ServerKeepsTheClockAndMaintenanceStopsRequests()
	{
		GameRun.NewPlayer();
		GameRun.Start(NewAccount);
		DateTime now = GameSpyObject.Instance.GSTime.GetTime();
		Assert.InRange((now - DateTime.UtcNow).TotalSeconds, -60, 60);
		GameRun.Play("frames 30");
		Assert.InRange((GameSpyObject.Instance.GSTime.GetTime() - now).TotalSeconds, 0.9, 1.1);

		EditServer("\"is_available\":\"true\"", "\"is_available\":\"false\",\"non_localized_message\":\"Back soon\"");
		GameRun.Start("frames 60");
		Assert.Equal("Back soon", ShownPopup().textMessage.Text);
		Assert.False(GameSpyObject.Instance.GSTime.IsTimeReady());
		Assert.Equal(GameManager.State.INTRO, GameManager.instance.currentState);
	}

	[Fact]
	public void FailingSaveIsRetriedThenShowsTheCriticalErrorScreen()
	{
		PlayerOnTheMap(GameRun.NewPlayer());
		string offline = Path.Combine(Path.GetDirectoryName(ServerData()), "offline");
		File.WriteAllText(offline, "");
		Environment.SetEnvironmentVariable("GAMESPY_STANDIN_DATA", Path.Combine(offline, "gamespy.dat"));
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 1000");
		Assert.Null(ShownPopup());
		for (int i = 0; i < 100 && ShownPopup() == null; i++)
			GameRun.Play("frames 30");
		Assert.StartsWith("A network error stopped the game. It will restart.\nError code: 20", ShownPopup().textMessage.Text);
		GameRun.Play("tap buttonLeft");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void PauseSchedulesTheEnergyNoticeAndALongPauseRestarts()
	{
		PlayerOnTheMap(GameRun.NewPlayer());
		GameManager.instance.SpendEnergy(3);
		GameRun.Play("pause");
		Assert.Contains(ANotificationManager.ScheduledNotifications, n => n.message == "Your energy is full again!" && n.seconds > 0);
		GameRun.Play("resume");
		Assert.NotNull(WindowManager.instance.GetShownWindow(WindowList.PopupTimeRequestBlock));
		GameRun.Play("frames 5");
		Assert.Null(WindowManager.instance.GetShownWindow(WindowList.PopupTimeRequestBlock));
		Assert.Empty(ANotificationManager.ScheduledNotifications);
		Assert.False(EngineHost.QuitRequested);

		GameRun.Play("tap buttonFight/button\nframes 1\npause");
		Assert.True(GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn());
		Assert.NotEmpty(ANotificationManager.ScheduledNotifications);
		GameRun.Play("resume");
		Assert.Empty(ANotificationManager.ScheduledNotifications);
		GameRun.Play("frames 60");

		GameRun.Play("pause");
		EditServer("\"ClockOffsetSeconds\":0", "\"ClockOffsetSeconds\":600");
		GameRun.Play("resume\nframes 5");
		Assert.True(EngineHost.QuitRequested);
	}
}
