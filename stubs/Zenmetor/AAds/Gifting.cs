// Stand-in for Zenmetor.Plugins.AAds.Gifting (the maker's gifting plug-in): no gifting code is entered here, so no
// gift comes unless a test raises one (RaiseRewardsReceived).
using System;

namespace Zenmetor.Plugins.AAds
{
	public static class Gifting
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static bool Supported
		{
			get { return true; }
		}

		public static void RaiseRewardsReceived(RewardsReceivedEventArgs e)
		{
			if (RewardsReceived != null)
			{
				RewardsReceived(null, e);
			}
		}

		public static void Init()
		{
		}

		public static void Launch()
		{
		}
	}
}
