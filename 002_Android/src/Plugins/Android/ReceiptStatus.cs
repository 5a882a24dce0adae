namespace Zenmetor.Plugins.AInAppPurchase
{
    public enum ReceiptStatus
    {
        Verified,
        Rejected,
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
