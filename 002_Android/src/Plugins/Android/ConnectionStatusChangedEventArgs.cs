namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(bool connecting, bool billingSupported, bool subscriptionsSupported, string userId)
        {
            Status = ResponseStatus.Successful;
            IsConnecting = connecting;
            IsBillingSupported = billingSupported;
            IsSubscriptionSupported = subscriptionsSupported;
            UserID = userId;
        }

        public ConnectionStatusChangedEventArgs(ResponseStatus status, string error, bool connecting)
        {
            Status = status;
            Error = error;
            IsConnecting = connecting;
        }

        public ResponseStatus Status { get; private set; }

        public string Error { get; private set; }

        public bool IsConnecting { get; private set; }

        public bool IsBillingSupported { get; private set; }

        public bool IsSubscriptionSupported { get; private set; }

        public string UserID { get; private set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
