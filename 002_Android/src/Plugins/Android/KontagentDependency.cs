namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    using System.Collections.Generic;
    using System.Linq;

    internal class KontagentDependency : IKontagent
    {
        public void LogEvent(string eventName, IList<string> parameters)
        {
            AStats.Kontagent.LogEvent(eventName, parameters.ToArray());
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
