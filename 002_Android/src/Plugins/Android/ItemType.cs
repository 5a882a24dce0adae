namespace Zenmetor.Plugins.AInAppPurchase
{
    public enum ItemType
    {
        Unknown = 0,
        InAppPurchase = 1,
        InAppPurchaseManaged = 1 + 2,
        InAppPurchaseUnmanaged = 1 + 2 + 2,
        Subscription = 8,
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
