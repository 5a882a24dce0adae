namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;

    public class ReceiptReceivedEventArgs : EventArgs
    {
        public ReceiptReceivedEventArgs(ResponseStatus status, string sku, string developerPayload, bool queried)
        {
            Status = status;
            SKU = sku;
            DeveloperPayload = developerPayload;
            IsQueried = queried;
        }

        public ReceiptReceivedEventArgs(Receipt receipt, string message)
        {
            Status = ResponseStatus.Successful;
            Receipt = receipt;
            SKU = receipt.SKU;
            DeveloperPayload = receipt.DeveloperPayload;
            IsQueried = receipt.IsQueried;
            Message = message;
        }

        public ResponseStatus Status { get; private set; }

        public Receipt Receipt { get; private set; }

        public string SKU { get; private set; }

        public string DeveloperPayload { get; private set; }

        public bool IsQueried { get; private set; }

        public string Message { get; private set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
