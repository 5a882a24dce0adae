// Stand-in for GWallet (the GWallet virtual-currency SDK's Unity facade): the service does not support this device,
// so a subscription is not registered.
using UnityEngine;

public static class GWallet
{
	public static void Subscribe(string ordersJson, string userId)
	{
		Debug.LogError("GWallet: not supported on this device; subscription not registered");
	}
}
