using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// Starts the game the way start/ does, in folders of its own, as a player's device would hold them.
public static class GameRun
{
	public static string NewPlayer()
	{
		string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
		UsePlayer(dir);
		Environment.SetEnvironmentVariable("GAMESPY_STANDIN_DATA", Path.Combine(dir, "gamespy.dat"));
		return dir;
	}

	public static void UsePlayer(string dir)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "cache"));
	}

	public static void Start(string script)
	{
		EngineHost.Reset();
		typeof(GameSpyObject).GetField("_gameSpy", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		foreach (string field in new string[] { "started", "completed", "_page" })
			typeof(Tutorial).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, field == "_page" ? (object)0 : false);
		WindowManager.uiEnabled = true;
		Scenes.Boot();
		Play(script);
	}

	public static void Play(string script)
	{
		foreach (string line in script.Split('\n'))
			Program.Run(line);
	}
}
