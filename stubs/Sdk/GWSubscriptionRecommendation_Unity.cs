// Stand-in for GWSubscriptionRecommendation_Unity (the GWallet SDK): a recommended store subscription.
public class GWSubscriptionRecommendation_Unity
{
	public string m_storeSkuCode;
}
