namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;
    using System.Collections.Generic;

    public interface IInAppPurchaseImplementation
    {
        event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
        event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
        event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

        void Init();

        void RequestPurchase(string sku, ItemType type, string developerPayload);

        void QueryOwnedItems();

        void QueryStoreItems(IList<string> skus);

        void Confirm(Receipt receipt);
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
