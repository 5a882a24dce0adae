// Stand-in for the maker's ads plug-in's reward record (Zenmetor.Plugins.AAds): what a test hands to a raised
// SponsorPay or Gifting event; Confirmed tells whether the game confirmed it.
namespace Zenmetor.Plugins.AAds
{
	public class Reward : IReward
	{
		private readonly int amount;
		private readonly string type;
		private bool confirmed;

		public Reward(int amount, string type)
		{
			this.amount = amount;
			this.type = type;
		}

		public int Amount
		{
			get { return amount; }
		}

		public string Type
		{
			get { return type; }
		}

		public bool Confirmed
		{
			get { return confirmed; }
		}

		public void Confirm()
		{
			confirmed = true;
		}
	}
}
