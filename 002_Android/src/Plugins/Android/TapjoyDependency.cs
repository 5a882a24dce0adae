namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    using Zenmetor.Plugins.AMiscUtils;

    internal class TapjoyDependency : ITapjoy
    {
        private readonly Logger log = new Logger("AInAppPurchase.Tapjoy");

        public void ActionComplete(string actionId)
        {
            log.D("Pay-per-action complete: {0}", actionId);
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
