// Stand-in for Zenmetor.IAP (the maker's older in-app-purchase facade, which sits on the plug-in's facade): a purchase
// is requested through Zenmetor.Plugins.AInAppPurchase.AInAppPurchase, found by name in the game's assembly.
using System;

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
			if (!processing)
			{
				UnityEngine.Debug.LogError("IAP.StartTransaction(" + productId + "): processing is not started");
				return;
			}
			Type facade = Type.GetType("Zenmetor.Plugins.AInAppPurchase.AInAppPurchase, Game");
			Type itemType = Type.GetType("Zenmetor.Plugins.AInAppPurchase.ItemType, Game");
			facade.GetMethod("RequestPurchase", new Type[] { typeof(string), itemType }).Invoke(null, new object[] { productId, Enum.Parse(itemType, "InAppPurchase") });
		}
	}
}
