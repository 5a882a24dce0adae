// Stand-in for Zenmetor.Plugins.ASocial.Amazon (the maker's Amazon GameCircle plug-in): GameCircle is not on this
// device; calls do nothing.
namespace Zenmetor.Plugins.ASocial
{
	public static class Amazon
	{
		public enum GameCircleFeatures
		{
			All,
		}

		public static void Init(GameCircleFeatures features)
		{
		}

		public static void SyncOnExit()
		{
		}

		public static void UpdateProgress(string achievementId, float percent)
		{
		}

		public static void ShowAchievements()
		{
		}

		public static void ShowLeaderBoards()
		{
		}
	}
}
