using UnityEngine;

public static class GWalletHelper
{
    private const string PROPERTY_GWALLET = "GWALLET_SUPPORTED";

    public static GWIAPRecommendation_Unity[] iap_recommendations = new GWIAPRecommendation_Unity[0];
    public static GWSubscriptionRecommendation_Unity[] subscription_recommendations = new GWSubscriptionRecommendation_Unity[0];

    private static GameObject _listener;
    private static int _balance;

    public static bool IsDeviceSupported()
    {
        return AJavaTools.Properties.GetProperty(PROPERTY_GWALLET, "false") == "true";
    }

    public static void Init(GameObject listener)
    {
        _listener = listener;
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
        return _balance;
    }

    public static void AddCurrency(int amount, string type, string description)
    {
        _balance += amount;
        Log("credit", amount, type, description);
    }

    public static void SubtractCurrency(int amount, string type, string description)
    {
        _balance -= amount;
        Log("debit", amount, type, description);
    }

    public static void AddSoftCurrency(int amount, string type, string description)
    {
        Log("credit soft", amount, type, description);
    }

    public static void SubtractSoftCurrency(int amount, string type, string description)
    {
        Log("debit soft", amount, type, description);
    }

    public static bool IsGWalletDisplayActive()
    {
        return false;
    }

    public static void ShowNotification(string place)
    {
        if (_listener != null)
        {
            Log("notification " + place, 0, string.Empty, string.Empty);
        }
    }

    private static void Log(string what, int amount, string type, string description)
    {
        Helpers.LogToConsoleAndFileAsDev("GWallet: " + what + " " + amount + " " + type + " (" + description + ")");
    }
}
