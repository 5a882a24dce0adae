// Stand-in for Zenmetor.Plugins.AAds.VideoAds (the maker's video-ads plug-in): no video network on this device, so
// no award comes unless a test raises one (RaiseVideoAdsAwarded).
using System;

namespace Zenmetor.Plugins.AAds
{
	public static class VideoAds
	{
		public static event EventHandler<VideoAdsAwardEventArgs> VideoAdsAwarded;

		public static void RaiseVideoAdsAwarded(VideoAdsAwardEventArgs e)
		{
			if (VideoAdsAwarded != null)
			{
				VideoAdsAwarded(null, e);
			}
		}

		public static void Init(string config)
		{
		}
	}
}
