// Stand-in for Zenmetor.Plugins.AAds.RewardsReceivedEventArgs (the maker's ads plug-in).
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAds
{
	public class RewardsReceivedEventArgs : EventArgs
	{
		private readonly bool successful;
		private readonly IList<IReward> rewards;

		public RewardsReceivedEventArgs(bool successful, IList<IReward> rewards)
		{
			this.successful = successful;
			this.rewards = rewards ?? new IReward[0];
		}

		public bool Successful
		{
			get { return successful; }
		}

		public IList<IReward> Rewards
		{
			get { return rewards; }
		}
	}
}
