namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    internal interface IPlayHaven
    {
        string ResolutionSuccess { get; }

        string ResolutionCancel { get; }

        string ResolutionError { get; }

        void ReportResolution(string sku, int quantity, string resolution);
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
