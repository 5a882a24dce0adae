// Stand-in for Zenmetor.Plugins.AAds.AAds (the maker's ads plug-in: PlayHaven, ChartBoost): no ad network on this
// device, so PlayHaven has no content for any placement, and asks the game for no purchase unless a test raises one
// (RaiseShouldMakePurchase); resolutions are written to the log.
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
			private static string listener;

			public static void Init(string objectName)
			{
				listener = objectName;
			}

			public static void ContentRequest(string placement, bool showsOverlayImmediately)
			{
				Debug.Log("AAds.PlayHaven: no content for placement " + placement);
			}

			public static void RaiseShouldMakePurchase(string sku)
			{
				GameObject.Find(listener).SendMessage("onPlayHavenShouldMakePurchase", sku);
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
