// Stand-in for Zenmetor.Plugins.AAds.VideoAdsReward (the maker's video-ads plug-in): one network's award.
namespace Zenmetor.Plugins.AAds
{
	public class VideoAdsReward
	{
		public readonly string Network;
		public readonly string Currency;
		public readonly int Amount;

		public VideoAdsReward(string network, string currency, int amount)
		{
			Network = network;
			Currency = currency;
			Amount = amount;
		}
	}
}
