// Stand-in for Zenmetor.Plugins.AAds.SessionM (the maker's SessionM rewards plug-in): its user info record.
namespace Zenmetor.Plugins.AAds
{
	public static class SessionM
	{
		public class UserInfo
		{
			public int UnclaimedAchievementCount;
		}
	}
}
