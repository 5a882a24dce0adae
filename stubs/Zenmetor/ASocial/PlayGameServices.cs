// Stand-in for Zenmetor.Plugins.ASocial.PlayGameServices (the maker's Google Play Games plug-in): Play Games is not
// on this device: never signed in, a sign-in fails, nothing is loaded from or saved to the cloud.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public static class PlayGameServices
	{
		public static event EventHandler onConnectedToPGSHandler;
		public static event EventHandler onDisconnectedFromPGSHandler;
		public static event EventHandler onConnectionToPGSFailed;
		public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessHandler;
		public static event EventHandler onCloudLoadNoDataHandler;
		public static event EventHandler onCloudLoadNetworkErrorHandler;
		public static event EventHandler onCloudLoadNetworkErrorNoDataHandler;
		public static event EventHandler onCloudLoadReconnectionRequiredHandler;
		public static event EventHandler<CloudConflictEventArgs> onCloudConflictHandler;
		public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessPostConflictResolutionHandler;

		public static bool IsSignedIn
		{
			get { return false; }
		}

		public static bool IsPlayServicesSupportedOnDevice()
		{
			return false;
		}

		public static void Init(bool requestAppState, bool requestGames, int maxAutoSignInAttempts)
		{
		}

		public static void SignIn()
		{
			if (onConnectionToPGSFailed != null)
			{
				onConnectionToPGSFailed(null, EventArgs.Empty);
			}
		}

		public static string GetDisplayName()
		{
			return null;
		}

		public static void LoadFromCloud()
		{
			if (onCloudLoadReconnectionRequiredHandler != null)
			{
				onCloudLoadReconnectionRequiredHandler(null, EventArgs.Empty);
			}
		}

		public static void SaveToCloud(string description, byte[] data)
		{
		}

		public static void ResolveConflict(bool useCloud)
		{
		}

		public static void UnlockAchievement(string id)
		{
		}

		public static void ShowAchievements()
		{
		}

		public static void ShowLeaderboards()
		{
		}
	}
}
