// Stand-in for Zenmetor.Plugins.AAds.SessionMUserInfoChangedEventArgs (the maker's SessionM rewards plug-in).
using System;

namespace Zenmetor.Plugins.AAds
{
	public class SessionMUserInfoChangedEventArgs : EventArgs
	{
		public readonly SessionM.UserInfo UserInfo;
	}
}
