namespace Zenmetor.Plugins.AInAppPurchase
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Zenmetor.Plugins.AMiscUtils;
    using Zenmetor.Plugins.AInAppPurchase.Dependencies;
    using Logger = Zenmetor.Plugins.AMiscUtils.Logger;

    public static class AInAppPurchase
    {
        private const string TapjoyPpaSubscriptionProperty = "TAPJOY_PPA_SUBSCRIPTION";
        private const string RevenueTrackingAction = "iap_purchased";

        private static readonly Logger log = new Logger("AInAppPurchase");

        private static AIAP_AndroidInAppPurchase implementation;
        private static InAppPurchaseProperties properties;
        private static StatsLogging statsLogging;

        public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchasePending;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseConfirmed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;

        public static bool IsSubscriptionSupported { get; private set; }

        public static string UserID { get; private set; }

        public static void Init(InAppPurchaseProperties initProperties)
        {
            if (implementation != null) {
                return;
            }
            properties = initProperties ?? new InAppPurchaseProperties();

            if (statsLogging == null) {
                HookDependencies();
            }

            var go = new GameObject("AInAppPurchase");
            UnityEngine.Object.DontDestroyOnLoad(go);
            implementation = go.AddComponent<AIAP_AndroidInAppPurchase>();
            implementation.ConnectionStatusChanged += HandleConnectionStatusChanged;
            implementation.ReceiptReceived += HandleReceiptReceived;
            implementation.StoreItemsReceived += HandleStoreItemsReceived;
            implementation.Init();
        }

        public static void RequestPurchase(string sku, ItemType type)
        {
            RequestPurchase(sku, type, null);
        }

        public static void RequestPurchase(string sku, ItemType type, string developerPayload)
        {
            if (!CheckInitialized("RequestPurchase")) {
                EventUtils.Raise(PurchaseFailed, null, new ReceiptReceivedEventArgs(ResponseStatus.Failed, sku, developerPayload, false));
                return;
            }
            statsLogging.LogPurchaseRequested(sku);
            implementation.RequestPurchase(sku, type, developerPayload);
        }

        public static void QueryOwnedItems()
        {
            if (CheckInitialized("QueryOwnedItems")) {
                implementation.QueryOwnedItems();
            }
        }

        public static void QueryStoreItems(IList<string> skus)
        {
            if (!CheckInitialized("QueryStoreItems")) {
                EventUtils.Raise(StoreItemsReceived, null, new StoreItemsReceivedEventArgs(ResponseStatus.Failed, string.Empty));
                return;
            }
            implementation.QueryStoreItems(skus);
        }

        public static void Confirm(Receipt receipt)
        {
            ExceptionUtils.ArgumentNotNull(receipt, "receipt", null);

            if (!CheckInitialized("Confirm")) {
                return;
            }
            implementation.Confirm(receipt);

            if (properties.MobileAppTrackingRevenueTracking && !receipt.IsQueried) {
                AStats.MobileAppTracking.TrackAction(RevenueTrackingAction);
            }
            EventUtils.Raise(PurchaseConfirmed, null, new ReceiptReceivedEventArgs(receipt, null));
        }

        static bool CheckInitialized(string method)
        {
            if (implementation == null) {
                log.E("{0}: not initialized", method);
                return false;
            }
            return true;
        }

        static void HookDependencies()
        {
            statsLogging = new StatsLogging(new KontagentDependency(), new FlurryDependency(), SystemInfo.deviceModel, Zenmetor.UnityBuildSystem.BuildInfo.bundleId);
            PurchaseConfirmed += statsLogging.OnPurchaseConfirmed;
            PurchaseCancelled += statsLogging.OnPurchaseCancelled;
            PurchaseFailed += statsLogging.OnPurchaseFailed;

            var playHaven = new PlayHavenVirtualGoodPromotionHandler(new PlayHavenDependency());
            PurchaseConfirmed += playHaven.OnPurchaseConfirmed;
            PurchaseCancelled += playHaven.OnPurchaseCancelled;
            PurchaseFailed += playHaven.OnPurchaseFailed;

            var tapjoyPpaSubscription = AJavaTools.Properties.GetProperty(TapjoyPpaSubscriptionProperty, null);
            if (!StringUtils.IsEmpty(tapjoyPpaSubscription)) {
                var tapjoy = new TapjoySubscriptionPayPerActionHandler(new TapjoyDependency(), tapjoyPpaSubscription);
                PurchaseConfirmed += tapjoy.OnPurchaseConfirmed;
            }
        }

        static void HandleConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (e.Status == ResponseStatus.Successful) {
                IsSubscriptionSupported = e.IsSubscriptionSupported;
                UserID = e.UserID;
            } else {
                log.E("Billing connection failed: {0}", e.Error);
                IsSubscriptionSupported = false;
            }
        }

        static void HandleReceiptReceived(object sender, ReceiptReceivedEventArgs e)
        {
            if (e.Receipt != null) {
                if (e.Receipt.Status == ReceiptStatus.Verified) {
                    EventUtils.Raise(PurchasePending, null, e);
                } else {
                    log.E("Receipt rejected (sku={0})", e.SKU);
                    EventUtils.Raise(PurchaseFailed, null, e);
                }
            } else if (e.Status == ResponseStatus.Cancel) {
                EventUtils.Raise(PurchaseCancelled, null, e);
            } else {
                EventUtils.Raise(PurchaseFailed, null, e);
            }
        }

        static void HandleStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
        {
            EventUtils.Raise(StoreItemsReceived, null, e);
        }
    }
} // namespace Zenmetor.Plugins.AInAppPurchase
