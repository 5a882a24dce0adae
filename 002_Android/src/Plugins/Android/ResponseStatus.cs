namespace Zenmetor.Plugins.AInAppPurchase
{
    public enum ResponseStatus
    {
        Successful,
        Failed,
        Cancel,
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
