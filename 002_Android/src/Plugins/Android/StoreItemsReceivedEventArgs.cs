namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;
    using System.Collections.Generic;

    public class StoreItemsReceivedEventArgs : EventArgs
    {
        public StoreItemsReceivedEventArgs(ResponseStatus status, string message)
        {
            Status = status;
            Message = message;
            Items = new ItemDescription[0];
        }

        public StoreItemsReceivedEventArgs(IList<string> skus, List<ItemDescription> items)
        {
            Status = ResponseStatus.Successful;
            Items = items;
        }

        public ResponseStatus Status { get; private set; }

        public string Message { get; private set; }

        public IList<ItemDescription> Items { get; private set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
