using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BootTests
{
	static void StartGame(string script)
	{
		EngineHost.Reset();
		typeof(GameSpyObject).GetField("_gameSpy", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Scenes.Boot();
		foreach (string line in script.Split('\n'))
			Program.Run(line);
	}

	[Fact]
	public void NewPlayerGetsAnAccountAndASaveThatTheNextStartRestores()
	{
		string dir = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "cache"));
		Environment.SetEnvironmentVariable("GAMESPY_STANDIN_DATA", Path.Combine(dir, "gamespy.dat"));

		StartGame("frames 5\ntap buttonTap\nframes 60");
		string login = GameManager.instance.profile.gamespyLogin;
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.NotNull(MenuManager.instance);
		Assert.Contains("\"Nick\":\"" + login + "\"", File.ReadAllText(Path.Combine(dir, "gamespy.dat")));
		Assert.True(File.Exists(GameManager.SaveFilePath + ".bin"));
		int soft = GameManager.instance.profile.money.ToMoney().soft;

		StartGame("frames 60");
		Assert.Equal(GameManager.State.MAP_DISTRICT, GameManager.instance.currentState);
		Assert.True(GameSpyObject.IsLoggedIn());
		Assert.Equal(login, GameManager.instance.profile.gamespyLogin);
		Assert.Equal(soft, GameManager.instance.profile.money.ToMoney().soft);
	}
}
