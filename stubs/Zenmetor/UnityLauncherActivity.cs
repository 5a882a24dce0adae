// Stand-in for Zenmetor.Plugins.AUnityInstaller.UnityLauncherActivity (the maker's Android launcher activity):
// keeps the activity listeners that plug-ins register by name.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AUnityInstaller
{
	public static class UnityLauncherActivity
	{
		private static readonly Dictionary<string, IntPtr> listeners = new Dictionary<string, IntPtr>();

		public static void AddListener(string name, IntPtr listener)
		{
			listeners[name] = listener;
		}
	}
}
