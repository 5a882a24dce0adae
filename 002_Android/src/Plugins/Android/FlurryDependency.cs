namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    using System.Collections.Generic;
    using System.Linq;

    internal class FlurryDependency : IFlurry
    {
        public void LogEvent(string eventName, IList<string> parameters)
        {
            AStats.Flurry.LogEvent(eventName, parameters.ToArray());
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
