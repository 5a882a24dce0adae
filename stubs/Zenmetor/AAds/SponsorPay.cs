// Stand-in for Zenmetor.Plugins.AAds.SponsorPay (the maker's offer-wall plug-in): no offer wall on this device, so
// no reward comes unless a test raises one (RaiseRewardsReceived).
using System;

namespace Zenmetor.Plugins.AAds
{
	public static class SponsorPay
	{
		public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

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

		public static void QueryRewards()
		{
		}

		public static void LaunchOfferWall()
		{
		}
	}
}
