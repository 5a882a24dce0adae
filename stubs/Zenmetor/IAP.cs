// Stand-in for Zenmetor.IAP (the maker's older in-app-purchase facade): a purchase goes to the billing side of the
// in-app-purchase plug-in that the game started, which answers the game's plug-in object as for any purchase.
using com.zenmetor.plugins.ainapppurchase.unity;

namespace Zenmetor
{
	public static class IAP
	{
		public class Product
		{
			public string title;
			public string description;
			public string sku;
			public decimal price;
			public string priceAsString;
			public string currencySymbol;
			public string marketCurrencySymbol;
			public string country;

			public Product(string title, string description, string sku, decimal price, string priceAsString, string currencySymbol, string marketCurrencySymbol, string country)
			{
				this.title = title;
				this.description = description;
				this.sku = sku;
				this.price = price;
				this.priceAsString = priceAsString;
				this.currencySymbol = currencySymbol;
				this.marketCurrencySymbol = marketCurrencySymbol;
				this.country = country;
			}
		}

		private const int InAppPurchaseType = 1;

		private static bool processing;

		public static void StartProcessing()
		{
			processing = true;
		}

		public static void StopProcessing()
		{
			processing = false;
		}

		public static void StartTransaction(string productId)
		{
			if (!processing || UnityAInAppPurchase.live.Count == 0)
			{
				UnityEngine.Debug.LogError("IAP.StartTransaction(" + productId + "): billing is not running");
				return;
			}
			UnityAInAppPurchase.live[UnityAInAppPurchase.live.Count - 1].requestPurchase(productId, InAppPurchaseType, string.Empty);
		}
	}
}
