namespace Zenmetor.Plugins.AInAppPurchase
{
    public class InAppPurchaseProperties
    {
        public bool MobileAppTrackingRevenueTracking { get; set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
