// Stand-in for UnityEngine.Application (Unity engine): an Android player without a device; data folders come from the
// environment settings UNITY_PERSISTENT_DATA_PATH / UNITY_TEMPORARY_CACHE_PATH (default: PlayerData/ under the working directory).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get { return DataFolder("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }

		public static string temporaryCachePath { get { return DataFolder("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static NetworkReachability internetReachability
		{
			get { return EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static bool isEditor { get { return false; } }

		public static bool isPlaying { get { return true; } }

		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			EngineHost.RequestLoad(name, true);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		static string DataFolder(string setting, string name)
		{
			string path = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData", name);
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
