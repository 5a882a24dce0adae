// Stand-in for Java class com.zenmetor.plugins.ainapppurchase.unity.UnityAInAppPurchase (the billing side of the
// maker's in-app-purchase plug-in). It answers through UnitySendMessage to the named Unity object and answers
// unpaid: billing is not available, a purchase fails, nothing is owned, no receipt is verified. Only a test may set
// it paid (TestSetPaid) and give the store's prices (TestSetPrice); then a purchase of a listed sku is owned until
// confirmed, and one of a sku the store does not list fails.
using System.Collections.Generic;
using com.unity3d.player;

namespace com.zenmetor.plugins.ainapppurchase.unity
{
	public class UnityAInAppPurchase
	{
		private class Purchase
		{
			public string token;
			public string sku;
			public string payload;
			public int type;
		}

		private static bool paid;
		private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
		private static readonly List<Purchase> owned = new List<Purchase>();
		private static int tokenCount;

		private readonly string unityObjectName;
		private readonly object activityListener = new object();

		public static void TestSetPaid(bool value)
		{
			paid = value;
		}

		public static void TestSetPrice(string sku, string price)
		{
			if (price == null)
			{
				prices.Remove(sku);
			}
			else
			{
				prices[sku] = price;
			}
		}

		public UnityAInAppPurchase(string unityObjectName, string buildType, bool debug, string publicKey, string propertiesPath)
		{
			this.unityObjectName = unityObjectName;
		}

		public void init()
		{
			if (paid)
			{
				Send("onConnectionStatusChanged", "success|false|");
			}
			else
			{
				Send("onConnectionStatusChanged", "error|false|Billing service unavailable on device");
			}
		}

		public object getActivityListener()
		{
			return activityListener;
		}

		public void destroy()
		{
		}

		public bool isBillingSupported()
		{
			return paid;
		}

		public bool areSubscriptionsSupported()
		{
			return paid;
		}

		public string getUserId()
		{
			return string.Empty;
		}

		public void requestPurchase(string sku, int type, string payload)
		{
			if (!paid || !prices.ContainsKey(sku))
			{
				Send("onPurchaseResponse", Join("error", string.Empty, sku, payload, string.Empty, string.Empty, type, 0));
				return;
			}
			Purchase purchase = new Purchase();
			purchase.token = "token." + (++tokenCount);
			purchase.sku = sku;
			purchase.payload = payload;
			purchase.type = type;
			owned.Add(purchase);
			SendReceipt(purchase, 0);
		}

		public void queryOwnedItems()
		{
			if (!paid)
			{
				return;
			}
			foreach (Purchase purchase in owned.ToArray())
			{
				SendReceipt(purchase, 1);
			}
		}

		public void queryStoreItems(bool subscriptions, string[] skus)
		{
			if (!paid)
			{
				Send("onQueryStoreItemsResponse", "error|");
				return;
			}
			List<string> known = new List<string>();
			foreach (string sku in skus)
			{
				if (prices.ContainsKey(sku))
				{
					known.Add(sku);
				}
			}
			Send("onQueryStoreItemsResponse", "success|" + string.Join(",", known.ToArray()));
		}

		public void confirm(string token, string sku, int type)
		{
			owned.RemoveAll(delegate(Purchase p) { return p.token == token; });
		}

		public string getPrice(string sku)
		{
			string price;
			return prices.TryGetValue(sku, out price) ? price : null;
		}

		public string getTitle(string sku)
		{
			return sku;
		}

		public string getDescription(string sku)
		{
			return sku;
		}

		public int getType(string sku)
		{
			return 0;
		}

		private void SendReceipt(Purchase purchase, int flags)
		{
			string data = "{\"orderId\":\"" + purchase.token + "\",\"productId\":\"" + purchase.sku + "\",\"developerPayload\":\"" + purchase.payload + "\"}";
			Send("onPurchaseResponse", Join("success", purchase.token, purchase.sku, purchase.payload, data, string.Empty, purchase.type, flags));
		}

		private static string Join(string code, string token, string sku, string payload, string data, string signature, int type, int flags)
		{
			return string.Join("|", new string[] { code, token, sku, payload, data, signature, type.ToString(), flags.ToString() });
		}

		private void Send(string method, string message)
		{
			UnityPlayer.UnitySendMessage(unityObjectName, method, message);
		}
	}
}
