// Stand-in for GWIAPRecommendation_Unity (the GWallet SDK): a recommended store pack.
public class GWIAPRecommendation_Unity
{
	public string m_storeSkuCode;
	public string m_displayUrl;
}
