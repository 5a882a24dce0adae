// Stand-in for Zenmetor.Plugins.AMiscUtils.EventUtils (the maker's misc utilities): raises an event if it has handlers.
using System;

namespace Zenmetor.Plugins.AMiscUtils
{
	public static class EventUtils
	{
		public static void Raise<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}
	}
}
