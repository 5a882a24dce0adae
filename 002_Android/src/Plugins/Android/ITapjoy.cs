namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    internal interface ITapjoy
    {
        void ActionComplete(string actionId);
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
