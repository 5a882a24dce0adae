namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    internal class PlayHavenDependency : IPlayHaven
    {
        public string ResolutionSuccess
        {
            get { return "buy"; }
        }

        public string ResolutionCancel
        {
            get { return "cancel"; }
        }

        public string ResolutionError
        {
            get { return "error"; }
        }

        public void ReportResolution(string sku, int quantity, string resolution)
        {
            Zenmetor.Plugins.AAds.AAds.PlayHaven.ReportResolution(sku, quantity, resolution);
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
