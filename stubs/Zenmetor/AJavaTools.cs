// Stand-in for AJavaTools (the maker's Android bridge): a Google build with no keys; an alert is logged and waits for
// the host's answer (UI.AnswerAlert); a relaunch quits; the APK signature check stays in force and never passes here.
using System.Collections.Generic;
using com.unity3d.player;
using UnityEngine;

public static class AJavaTools
{
	public static void Init(GameObject gameObject)
	{
	}

	public static class Properties
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>()
		{
			{ "BUILD_TYPE", "google" },
			{ "IAP_ORDERING", "iiiiiiiiii" },
		};

		public static string GetProperty(string key, string def)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : def;
		}

		public static string GetBuildType()
		{
			return GetProperty("BUILD_TYPE", string.Empty);
		}

		public static bool IsBuildGoogle()
		{
			return GetBuildType() == "google";
		}

		public static bool IsBuildAmazon()
		{
			return GetBuildType() == "amazon";
		}

		public static bool IsBuildTStore()
		{
			return GetBuildType() == "tstore";
		}

		public static string GetIAPOrdering()
		{
			return GetProperty("IAP_ORDERING", string.Empty);
		}

		public static string GetAppPublicKey()
		{
			return GetProperty("APP_PUBLIC_KEY", string.Empty);
		}

		public static string GetTapjoyAppID()
		{
			return GetProperty("TAPJOY_APP_ID", string.Empty);
		}

		public static string GetTapjoySecretKey()
		{
			return GetProperty("TAPJOY_SECRET_KEY", string.Empty);
		}

		public static string GetFlurryKey()
		{
			return GetProperty("FLURRY_KEY", string.Empty);
		}

		public static string GetPlayHavenToken()
		{
			return GetProperty("PLAYHAVEN_TOKEN", string.Empty);
		}

		public static string GetPlayHavenSecret()
		{
			return GetProperty("PLAYHAVEN_SECRET", string.Empty);
		}

		public static string GetKontagentKey()
		{
			return GetProperty("KONTAGENT_KEY", string.Empty);
		}

		public static string GetChartBoostAppID()
		{
			return GetProperty("CHARTBOOST_APP_ID", string.Empty);
		}

		public static string GetMobileAppTrackingKey()
		{
			return GetProperty("MAT_KEY", string.Empty);
		}
	}

	public static class GameInfo
	{
		public static string GetFilesPath()
		{
			return Application.persistentDataPath;
		}

		public static int GetVersionCode()
		{
			return 1;
		}
	}

	public static class DeviceInfo
	{
		public static bool IsDeviceRooted()
		{
			return false;
		}
	}

	public static class Internet
	{
		public static string GetGameURL()
		{
			return "market://details?id=" + Zenmetor.UnityBuildSystem.BuildInfo.bundleId;
		}
	}

	public static class UI
	{
		public class Alert
		{
			public string objectName;
			public string method;
		}

		public const int ButtonPositive = -1;

		private static Alert pendingAlert;

		public static string GetString(string key)
		{
			return Zenmetor.Localization.Strings.GetString(key);
		}

		public static void ShowAlert(string objectName, string method, string title, string message, string button1, string button2, string button3)
		{
			pendingAlert = new Alert();
			pendingAlert.objectName = objectName;
			pendingAlert.method = method;
			Debug.Log("Alert: " + title + " | " + message + " | 1: " + button1 + " | 2: " + button2 + (string.IsNullOrEmpty(button3) ? "" : " | 3: " + button3));
		}

		public static void ShowExitPrompt(string title, string message)
		{
			ShowAlert(null, null, string.IsNullOrEmpty(title) ? GetString("exit_prompt_title") : title,
				string.IsNullOrEmpty(message) ? GetString("exit_prompt_message") : message,
				GetString("exit_prompt_button_exit"), GetString("exit_prompt_button_cancel"), string.Empty);
		}

		// Host side: the player taps the alert's button (Android's code: -1 for button 1, -2 for 2, -3 for 3); false when
		// no alert shows.
		public static bool AnswerAlert(int button)
		{
			Alert alert = pendingAlert;
			pendingAlert = null;
			if (alert == null)
			{
				return false;
			}
			if (alert.objectName == null)
			{
				if (button == ButtonPositive)
				{
					Application.Quit();
				}
				return true;
			}
			UnityPlayer.UnitySendMessage(alert.objectName, alert.method, button.ToString());
			return true;
		}

		public static void StartIndeterminateProgress(int style)
		{
		}

		public static void StopIndeterminateProgress()
		{
		}
	}

	public static class Util
	{
		public static void VerifySignature()
		{
			Debug.LogError("AJavaTools: the APK signature is not verified (no signed package on this device)");
		}

		public static void LogEventOBB()
		{
			Debug.Log("AJavaTools: no OBB expansion file on this device");
		}

		public static void RelaunchGame(int delayMs)
		{
			Debug.Log("AJavaTools: relaunch in " + delayMs + " ms");
			Application.Quit();
		}
	}
}
