namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    using System.Collections.Generic;

    internal interface IKontagent
    {
        void LogEvent(string eventName, IList<string> parameters);
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
