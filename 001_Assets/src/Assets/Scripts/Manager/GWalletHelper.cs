using UnityEngine;

public static class GWalletHelper
{
    private const string PROPERTY_GWALLET = "GWALLET_SUPPORTED";

    public static GWIAPRecommendation_Unity[] iap_recommendations = new GWIAPRecommendation_Unity[0];
    public static GWSubscriptionRecommendation_Unity[] subscription_recommendations = new GWSubscriptionRecommendation_Unity[0];

    public static bool IsDeviceSupported()
    {
        return AJavaTools.Properties.GetProperty(PROPERTY_GWALLET, "false") == "true";
    }

    public static void Init(GameObject listener)
    {
    }

    public static bool IsIAPRecommendationAvailable()
    {
        return IsDeviceSupported() && iap_recommendations != null && iap_recommendations.Length > 0;
    }

    public static bool IsSubscriptionRecommendationAvailable()
    {
        return IsDeviceSupported() && subscription_recommendations != null && subscription_recommendations.Length > 0;
    }

    public static int GetBalance()
    {
        return 0;
    }

    public static void AddCurrency(int amount, string type, string description)
    {
    }

    public static void SubtractCurrency(int amount, string type, string description)
    {
    }

    public static void AddSoftCurrency(int amount, string type, string description)
    {
    }

    public static void SubtractSoftCurrency(int amount, string type, string description)
    {
    }

    public static bool IsGWalletDisplayActive()
    {
        return false;
    }

    public static void ShowNotification(string place)
    {
    }
}
