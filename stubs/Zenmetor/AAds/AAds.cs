// Stand-in for Zenmetor.Plugins.AAds.AAds (the maker's ads plug-in: PlayHaven, ChartBoost): no ad network on this
// device; PlayHaven resolutions are written to the log.
using UnityEngine;

namespace Zenmetor.Plugins.AAds
{
	public static class AAds
	{
		public static void Init(GameObject gameObject)
		{
		}

		public static class PlayHaven
		{
			public static void Init(string objectName)
			{
			}

			public static void ReportResolution(string sku, int quantity, string resolution)
			{
				Debug.Log("AAds.PlayHaven: resolution " + resolution + " for " + quantity + " x " + sku);
			}
		}

		public static class ChartBoost
		{
			public static void Init()
			{
			}
		}
	}
}
