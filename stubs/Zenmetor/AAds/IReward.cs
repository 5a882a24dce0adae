// Stand-in for Zenmetor.Plugins.AAds.IReward (the maker's ads plug-in): one reward of an offer wall or gift.
namespace Zenmetor.Plugins.AAds
{
	public interface IReward
	{
		int Amount { get; }
		string Type { get; }
		void Confirm();
	}
}
