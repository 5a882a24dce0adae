// Stand-in for Zenmetor.Plugins.AAds.SessionMFacade (the maker's SessionM rewards plug-in): not supported on this
// device; no user info unless a test raises a change (RaiseUserInfoChanged); actions are written to the log.
using System;

namespace Zenmetor.Plugins.AAds
{
	public static class SessionMFacade
	{
		public static event EventHandler<SessionMUserInfoChangedEventArgs> UserInfoChanged;

		public static void RaiseUserInfoChanged(SessionMUserInfoChangedEventArgs e)
		{
			if (UserInfoChanged != null)
			{
				UserInfoChanged(null, e);
			}
		}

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
