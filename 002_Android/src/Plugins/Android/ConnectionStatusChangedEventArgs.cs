namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(bool connecting, bool billingSupported, bool subscriptionsSupported, string userId)
        {
            Status = ResponseStatus.Successful;
            IsSubscriptionSupported = subscriptionsSupported;
            UserID = userId;
        }

        public ConnectionStatusChangedEventArgs(ResponseStatus status, string error, bool connecting)
        {
            Status = status;
            Error = error;
        }

        public ResponseStatus Status { get; private set; }

        public string Error { get; private set; }

        public bool IsSubscriptionSupported { get; private set; }

        public string UserID { get; private set; }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
