// Stand-in for Zenmetor.Plugins.AAds.VideoAdsAwardEventArgs (the maker's video-ads plug-in): the awards and their sum.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAds
{
	public class VideoAdsAwardEventArgs : EventArgs
	{
		private readonly IList<VideoAdsReward> rewards;

		public VideoAdsAwardEventArgs(IList<VideoAdsReward> rewards)
		{
			this.rewards = rewards ?? new VideoAdsReward[0];
		}

		public IList<VideoAdsReward> Rewards
		{
			get { return rewards; }
		}

		public int Sum
		{
			get
			{
				int sum = 0;
				foreach (VideoAdsReward reward in rewards)
				{
					sum += reward.Amount;
				}
				return sum;
			}
		}
	}
}
