// Stand-in for Zenmetor.Plugins.AAds.SessionMFacade (the maker's SessionM rewards plug-in): not supported on this
// device, so no user info and no change of it; actions are written to the log.
using System;

namespace Zenmetor.Plugins.AAds
{
	public static class SessionMFacade
	{
		public static event EventHandler<SessionMUserInfoChangedEventArgs> UserInfoChanged;

		public static bool AutoPresentModeEnabled { get; set; }

		public static bool Supported
		{
			get { return false; }
		}

		public static void Init()
		{
		}

		public static void LogAction(string action)
		{
			UnityEngine.Debug.Log("SessionM: action " + action);
		}

		public static SessionM.UserInfo GetUserInfo()
		{
			return null;
		}

		public static void LaunchPortal()
		{
		}
	}
}
