namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    using System.Collections.Generic;

    internal interface IFlurry
    {
        void LogEvent(string eventName, IList<string> parameters);
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
