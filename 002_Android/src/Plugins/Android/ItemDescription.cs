namespace Zenmetor.Plugins.AInAppPurchase
{
    public class ItemDescription
    {
        public string SKU { get; set; }

        public string Price { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public ItemType Type { get; set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
