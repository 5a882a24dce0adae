namespace Zenmetor.Plugins.AInAppPurchase
{
    public class Receipt
    {
        public string SKU { get; set; }

        public string Token { get; set; }

        public string DeveloperPayload { get; set; }

        public string Data { get; set; }

        public string Signature { get; set; }

        public bool IsQueried { get; set; }

        public ItemType Type { get; set; }

        public ReceiptStatus Status { get; set; }

        /// <summary>
        /// Tells the store that the purchase was delivered (consumes it).
        /// </summary>
        public void Confirm()
        {
            AInAppPurchase.Confirm(this);
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
