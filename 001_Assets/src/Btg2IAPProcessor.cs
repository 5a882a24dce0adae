/*
 * Defines an XML-read shop item for real-money store products, and a Unity component that queries
 * store prices, starts purchases and hands out what was bought. ValidateProducts sends the
 * configured and recommended product ids to the store plugin, and HandleStoreItemsReceived parses
 * the returned prices into iapItems; CurrencyShopItem reads that map for its price, sale state and
 * price text. StartTransaction asks the plugin for a purchase, and the plugin's result events
 * reach the handlers only between StartProcessing and StopProcessing. A completed in-app purchase
 * waits for StartReady, then maps the product id back to a shop item, grants its pack, currency or
 * slots, records analytics and saves the profile. EndBuy ends every purchase flow on the bank
 * popup and runs the one-shot actionEndBuy callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A shop entry bought with real money; its fields come from XML attributes or elements, and the
/// price and sale state it reports prefer live store data over the defaults written here.
/// </summary>
[XmlTypeAttribute("currencyItem")]
public class CurrencyShopItem : ShopConfigItem
{
	[XmlAttributeAttribute("currency")]
	public string currency;
	
	/// <summary>
	/// -1 means "not set": the constructor starts here and Override copies the amount only when it
	/// differs from -1.
	/// </summary>
	[XmlAttributeAttribute("amount")]
	public int amount;
	
	[XmlAttributeAttribute("productId")]
	public string productId;

	/// <summary>
	/// Nullable so that Override can tell an absent element from a price of zero; GetPrice falls
	/// back to it when the store has not returned this product.
	/// </summary>
	[XmlElementAttribute("defaultPrice")]
	public decimal? defaultPrice;

	[XmlAttributeAttribute("defaultCurrencySymbol")]
	public string defaultCurrencySymbol;

	/// <summary>
	/// Used by IsOnSale only when the store price does not already show a discount.
	/// </summary>
	[XmlElementAttribute("defaultIsOnSale")]
	public bool? defaultIsOnSale;

	[XmlAttributeAttribute("icon")]
	public string icon;
	
	[XmlAttributeAttribute("titleId")]
	public string titleId;
	
	[XmlAttributeAttribute("salePercent")]
	public int salePercent;
	
	[XmlAttributeAttribute("playhavenIAP")]
    public bool playhavenIAP;

    [XmlAttributeAttribute("tagData")]
    public string tag;
	
	/// <summary>
	/// Gives the string fields empty values and amount its -1 marker, so an item built here and
	/// filled by Override keeps the target's values wherever this item left a field unset.
	/// </summary>
	public CurrencyShopItem()
	{
		currency = string.Empty;
		amount = -1;
		
		icon = string.Empty;
		titleId = string.Empty;
		salePercent = 0;

        tag = string.Empty;
	}
	
	/// <summary>
	/// Layers this item over dest: strings are copied only when non-empty, amount only when not -1,
	/// and the nullable fields only when they have a value, so dest keeps its own values for
	/// anything unset here. playhavenIAP and salePercent have no "unset" state and are always
	/// copied. dest must be a CurrencyShopItem, because the result of the cast is used without a
	/// check.
	/// </summary>
	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		
		CurrencyShopItem item = dest as CurrencyShopItem;
		
		if (!string.IsNullOrEmpty(currency))
			item.currency = string.Copy(currency);
		if (amount != -1)
			item.amount = amount;
		if (!string.IsNullOrEmpty(productId))
			item.productId = string.Copy(productId);
		if (defaultPrice != null)
			item.defaultPrice = defaultPrice;
		if (!string.IsNullOrEmpty(defaultCurrencySymbol))
			item.defaultCurrencySymbol = string.Copy(defaultCurrencySymbol);
		if (defaultIsOnSale != null)
			item.defaultIsOnSale = defaultIsOnSale;
		if (!string.IsNullOrEmpty(icon))
			item.icon = string.Copy(icon);
		if (!string.IsNullOrEmpty(titleId))
			item.titleId = string.Copy(titleId);
        item.playhavenIAP = playhavenIAP;
        if (!string.IsNullOrEmpty(tag))
            item.tag = string.Copy(tag);
		item.salePercent = salePercent;
	}

	/// <summary>
	/// Copies by layering this item onto a fresh instance. Fields left unset here keep the
	/// constructor defaults in the copy.
	/// </summary>
	public override ShopConfigItem Clone ()
	{
		CurrencyShopItem item = new CurrencyShopItem();
		
		Override(item);
		
		return item;
	}
	
	public override string GetDescription()
	{
		string description = base.GetDescription();
		description += " currency = " + currency;
		description += " amount = " + amount;
		description += " icon = " + icon;
		description += " titleId = " + titleId;
		description += " salePercent = " + salePercent;
		
		return description;
	}

    /// <summary>
    /// Looks up the store product that HandleStoreItemsReceived stored under this productId.
    /// Returns null until store data for this id has arrived.
    /// </summary>
    public Zenmetor.IAP.Product FindInAppPurchaseProduct()
    {
        Dictionary<string, Zenmetor.IAP.Product> items = GameManager.instance.iapProcessor.iapItems;
        if (items.ContainsKey(this.productId))
        {
            return items[this.productId];
        }
        return null;
    }

    /// <summary>
    /// Takes the store price first, then defaultPrice, then 0. For example, no store data and
    /// defaultPrice 4.99 gives 4.99.
    /// </summary>
    public decimal GetPrice()
    {
		Zenmetor.IAP.Product product = FindInAppPurchaseProduct();
		if (product != null)
		{
        	return product.price;
		}
		if (defaultPrice != null)
			return (decimal)defaultPrice;
		decimal defaultValue = 0;
		return defaultValue;
    }

	/// <summary>
	/// Subscriptions always count as on sale. Otherwise the item is on sale when the store's
	/// currency symbol equals defaultCurrencySymbol and the store price is below defaultPrice: with
	/// "$" on both sides, 2.99 against a default of 4.99 gives true. If neither of those holds, the
	/// result is defaultIsOnSale, or false when that is unset.
	/// </summary>
	public bool IsOnSale()
	{
		if (IsSubscription())
		{
			return true;
		}
		Zenmetor.IAP.Product product = FindInAppPurchaseProduct();
		if (product != null && product.currencySymbol != null && product.currencySymbol.Length > 0)
		{
			if (defaultCurrencySymbol.Equals(product.currencySymbol))
			{
				if (defaultPrice != null && product.price < (decimal)defaultPrice)
					return true;
			}
		}
        if (defaultIsOnSale != null)
            return (bool)defaultIsOnSale;
        else
            return false;
	}

    /// <summary>
    /// Returns the store's formatted price text as received. Without store data it returns the
    /// fixed text "0$", not defaultPrice.
    /// </summary>
    public string GetPriceAsString()
    {
		Zenmetor.IAP.Product product = FindInAppPurchaseProduct();
		if (product != null)
		{
        	return product.priceAsString;
		}
		
		return "0$";
    }

    /// <summary>
    /// True only when ".sub." appears after the first character of productId; StartTransaction
    /// instead checks for ".sub." at any position.
    /// </summary>
    public bool IsSubscription()
    {
        return productId.IndexOf(".sub.") > 0;
    }
}

/// <summary>
/// Bridges the game and the in-app purchase plugin. Purchase results arrive as plugin events, and
/// grants are delayed through coroutines until the UI is ready.
/// </summary>
public class Btg2IAPProcessor : MonoBehaviour
{
	
	/// <summary>
	/// Set when a save follows a grant; ProcessSaveIap stops waiting once Reset clears it.
	/// </summary>
	private bool _waitingSave = false;
	/// <summary>
	/// Guards StartProcessing and StopProcessing, so the plugin events are hooked once at most and
	/// unhooked only when hooked.
	/// </summary>
	private bool _started = false;
    private bool _isValidating = false;
	/// <summary>
	/// Controlled by StartReady and StopReady; completed purchases are not processed while this is
	/// false.
	/// </summary>
	private bool _readyToShow = false;
	/// <summary>
	/// Set by StartTransaction and never cleared here. Subscription revenue is reported only after
	/// a purchase has been started through this instance.
	/// </summary>
	private bool _transactionStarted = false;

    /// <summary>
    /// One-shot callback: EndBuy invokes it and then sets it to null, so each caller must set it
    /// again for every purchase.
    /// </summary>
    public System.Action actionEndBuy;

    //Events
    public event System.Action<Btg2IAPProcessor> onValidated = delegate( Btg2IAPProcessor x ) {};

	/// <summary>
	/// Label sent with the purchase-completed analytics to record where the purchase was made.
	/// </summary>
	public string iapPlace = string.Empty;
	
	/// <summary>
	/// Store products keyed by SKU, rebuilt or updated on each successful store query.
	/// CurrencyShopItem reads this map through GameManager.
	/// </summary>
	public Dictionary<string, Zenmetor.IAP.Product> iapItems = new Dictionary<string, Zenmetor.IAP.Product>();

    /// <summary>
    /// Gathers the product ids of all currency items in the config, skipping any id that contains
    /// "com.zenmetor.btg2.fake" in any letter case. On supported devices it adds recommended
    /// subscription and in-app SKUs that are not already in the list, then asks the store for their
    /// details. The result arrives later through HandleStoreItemsReceived, which ends validation.
    /// </summary>
    public void ValidateProducts(ShopConfig shopConfig)
    {
        List<string> productIds = new List<string>();
        foreach (ShopConfigItem item in shopConfig.items)
        {
			CurrencyShopItem currencyItem = item as CurrencyShopItem;
			if (currencyItem != null)
			{
				if (currencyItem.productId.ToLower().IndexOf("com.zenmetor.btg2.fake") != -1)
					continue;
				productIds.Add(currencyItem.productId);
			}
        }
		// The handler is attached before the query so that a store reply cannot be missed;
		// OnProductValidated detaches it again.
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.StoreItemsReceived += HandleStoreItemsReceived;
        _isValidating = true;
        if (GWalletHelper.IsDeviceSupported())
        {
            if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSubscriptionSupported && GWalletHelper.IsSubscriptionRecommendationAvailable())
            {
                for (int i = 0; i < GWalletHelper.subscription_recommendations.Length; ++i)
                {
                    if (!productIds.Contains(GWalletHelper.subscription_recommendations[i].m_storeSkuCode))
                    {
                        productIds.Add(GWalletHelper.subscription_recommendations[i].m_storeSkuCode);
                    }
                }
            }
            if (GWalletHelper.IsIAPRecommendationAvailable())
            {
                for (int i = 0; i < GWalletHelper.iap_recommendations.Length; ++i)
                {
                    if (!productIds.Contains(GWalletHelper.iap_recommendations[i].m_storeSkuCode))
                    {
                        productIds.Add(GWalletHelper.iap_recommendations[i].m_storeSkuCode);
                    }
                }
            }
        }
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryStoreItems(productIds);
    }

    public bool isValidating
    {
        get { return _isValidating; }
    }

    /// <summary>
    /// Clears the validating flag before raising onValidated, so listeners see isValidating as
    /// false. The result flag is not passed to listeners.
    /// </summary>
    private void OnProductValidated(bool res)
    {
        _isValidating = false;
        onValidated(this);
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.StoreItemsReceived -= HandleStoreItemsReceived;
    }

	public void StartReady()
	{
		_readyToShow = true;
	}
	
	public void StopReady()
	{
		_readyToShow = false;
	}
	
    /// <summary>
    /// Hooks the plugin events before starting the purchase processing, so that no result can
    /// arrive before there is a handler for it.
    /// </summary>
    public void StartProcessing()
    {
        if (!_started)
        {
            _started = true;
            Register();
			Zenmetor.IAP.StartProcessing();
        }
    }

    /// <summary>
    /// Stops the processing first and unhooks the handlers afterwards, the reverse of
    /// StartProcessing.
    /// </summary>
    public void StopProcessing()
    {
        if (_started)
        {
            _started = false;
			Zenmetor.IAP.StopProcessing();
            Unregister();
        }
    }

    private void Register()
    {
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchasePending += HandlePurchasePending;
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseFailed += HandlePurchaseFailed;
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseCancelled += HandlePurchaseCancelled;
	}
	
    private void Unregister()
    {
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchasePending -= HandlePurchasePending;
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseFailed -= HandlePurchaseFailed;
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.PurchaseCancelled -= HandlePurchaseCancelled;
    }

    private void StartBuy()
    {
        PopupBankBase popupBank = GetPopupBank();
        if (popupBank != null)
        {
            popupBank.StartBuy();
        }
    }

    /// <summary>
    /// Ends the purchase state on whichever bank popup is showing, if any, then fires and clears
    /// actionEndBuy.
    /// </summary>
    private void EndBuy()
    {
        PopupBankBase popupBank = GetPopupBank();
        if (popupBank != null)
        {
            popupBank.EndBuy();
        }

        if (actionEndBuy != null)
        {
            actionEndBuy();
            actionEndBuy = null;
        }
    }

    /// <summary>
    /// Maps a store SKU back to a shop item. When the SKU is a recommended in-app SKU and starts
    /// with a config item's productId without equal to it, a copy of that item is returned with the
    /// recommended SKU and an amount parsed from the recommendation's m_displayUrl (0 if it does
    /// not parse). Example: config "a.gold" and recommendation "a.gold.x" with display url "500"
    /// give a copy with amount 500. Otherwise the config item with exactly this productId is
    /// returned. Items are tried in config order, and the first match of either kind wins; with no
    /// match the result is null.
    /// </summary>
    private CurrencyShopItem FindCurrencyShopItem(string productId)
    {
        int index = -1;
        if (GWalletHelper.IsDeviceSupported() && GWalletHelper.IsIAPRecommendationAvailable())
        {
            for (int i = 0; i < GWalletHelper.iap_recommendations.Length; ++i)
            {
                if (GWalletHelper.iap_recommendations[i].m_storeSkuCode == productId)
                {
                    index = i;
                    break;
                }
            }
        }

        ShopConfig shopConfig = GameManager.instance.GetShopConfig();
        foreach (ShopConfigItem it in shopConfig.items)
        {
            if (it != null)
            {
                CurrencyShopItem currencyShopItem = it as CurrencyShopItem;
                if (currencyShopItem != null && index != -1 && productId.IndexOf(currencyShopItem.productId) == 0 &&
                    productId != currencyShopItem.productId)
                {
                    CurrencyShopItem itemToProcess = new CurrencyShopItem();
                    currencyShopItem.Override(itemToProcess);
                    itemToProcess.productId = productId;

                    int amount = 0;
                    int.TryParse(GWalletHelper.iap_recommendations[index].m_displayUrl, out amount);
                    itemToProcess.amount = amount;
                    return itemToProcess;
                }
            }
            if (it != null && it is CurrencyShopItem && productId == ((CurrencyShopItem)it).productId)
            {
                return (CurrencyShopItem)it;
            }
        }
        return null;
    }

    /// <summary>
    /// Closes any simple popup already showing so that only one is on screen, then shows a warning
    /// with an OK button. When showPlayHaven is true, pressing OK shows the
    /// "iap_cancelled_in_store" placement.
    /// </summary>
    private void ErrorPopup(string message, bool showPlayHaven)
    {
        GameObject popup = WindowManager.instance.GetShownSimplePopup();
        if (popup != null)
        {
            WindowManager.instance.CloseWindow(popup);
        }
		PopupSimple popupSimple = WindowManager.instance.ShowSimplePopup();
		popupSimple.Init(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_WARNING"),
				message,
				Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"),
				delegate() {
					if (showPlayHaven) {
						GameManager.instance.ShowPlayhaven("iap_cancelled_in_store", true);
					}
		});
    }

    private void OnTransactionStarted(string productId)
    {
        StartBuy();
    }

    /// <summary>
    /// Adds currentHC to the running total kept in the A/B-testing parameters, writes the new total
    /// back and picks a placement by band. For example, a stored 150 plus 100 gives 250, so the
    /// result is "hc_201_to_500_purchased"; any total above 3000 keeps the default placement.
    /// </summary>
    private string GetHCPlacement(int currentHC)
    {
        //get global hc purchased
        int totalHCPurchased = 0;
        object hcPurchasedParameter = null;
        if (Zenmetor.ABTesting.ABTesting.parameters.TryGetValue("IAPHCPurchased", out hcPurchasedParameter))
        {
            totalHCPurchased = (int)hcPurchasedParameter;
        }
        totalHCPurchased += currentHC;
        Zenmetor.ABTesting.ABTesting.parameters["IAPHCPurchased"] = totalHCPurchased;

        //select placement
        string placement = "hc_over_3000_purchased";
        if (totalHCPurchased <= 100)
        {
            placement = "hc_0_to_100_purchased";
        }
        else if (totalHCPurchased <= 200)
        {
            placement = "hc_101_to_200_purchased";
        }
        else if (totalHCPurchased <= 500)
        {
            placement = "hc_201_to_500_purchased";
        }
        else if (totalHCPurchased <= 1000)
        {
            placement = "hc_501_to_1000_purchased";
        }
        else if (totalHCPurchased <= 3000)
        {
            placement = "hc_1001_to_3000_purchased";
        }
        return placement;
    }

	/// <summary>
	/// Records the purchase in analytics and adds defaultPrice to the running revenue total in the
	/// A/B-testing parameters. It then grants the item by currency: a valid Money currency adds
	/// hard money for "h" or soft money for the others, "ds" adds deck slots and "fs" adds friend
	/// slots. After that it replaces any open simple popup with a success message.
	/// </summary>
	private void CompletedIap(CurrencyShopItem item, string productId)
	{
        PlayerProfile profile = GameManager.instance.profile;
        GameAnalytics.IAPCompleted(item.defaultPrice.Value, item.amount, item.id, item.currency, profile.level, iapPlace);

        // update total revenue ABTesting parameter
        object iapPurchasesTotalParameter = null;
        float iapPurchasesTotal = (float)item.defaultPrice.Value;
        if (Zenmetor.ABTesting.ABTesting.parameters.TryGetValue(GameAnalytics.IAPPurchasesTotal, out iapPurchasesTotalParameter))
        {
            iapPurchasesTotal += (float)iapPurchasesTotalParameter;
        }
        Zenmetor.ABTesting.ABTesting.parameters["IAPPurchasesTotal"] = iapPurchasesTotal;			

		string title = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BOUGHT_SUCCESS");
		string message = string.Empty;
		Money money = null;
        if (Money.IsValidCurrency(item.currency))
        {
            money = new Money(item.amount, item.currency);
			GameAnalytics.MoneyEarned("IAP", money, profile.level, profile.money.ToMoney());
            message = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_BOUGHT_CURRENCY", money.ToIconString());
			
            // Only the hard-money branch passes a wallet transaction type and logs the HC purchase
            // action for ad sessions.
            if (item.currency == "h")
            {
                GameManager.instance.profile.AddMoneyHard(item.amount, true, GWalletTransaction.CREDIT_GC_PURCHASE, productId);
                if (Zenmetor.Plugins.AAds.SessionMFacade.Supported)
                {
                    Zenmetor.Plugins.AAds.SessionMFacade.LogAction("BTG2_ACHIEVE_HC_PURCHASED");
                }
            }
            else
            {
                GameManager.instance.profile.AddMoneySoft(item.amount, true, productId);
            }
        }
        else if (item.currency.Equals("ds"))
        {
            Helpers.AddMoreSlots(item.amount);
            message = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_PURCHASE_DECK_SLOTS_COMPLETED_MSG", item.amount);
        }
        else if (item.currency.Equals("fs"))
        {
            Helpers.AddMoreFriendSlots(item.amount);
            message = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_PURCHASE_FRIEND_SLOTS_COMPLETED_MSG", item.amount);
        }

        GameObject popup = WindowManager.instance.GetShownSimplePopup();
        if (popup != null)
        {
            WindowManager.instance.CloseCurWindow();
        }
        // No success popup is shown when IsBuildAmazon is true. Pressing OK shows a placement only
        // when the purchase added hard money, and that placement is chosen from the updated
        // lifetime total.
        if (!AJavaTools.Properties.IsBuildAmazon())
        {
	        PopupSimple popupSimple = WindowManager.instance.ShowSimplePopup();
	        popupSimple.Init(title, 
	                         message, 
	                         Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"),
	                         delegate() {
								if (money != null && money.hard > 0)
								{
									string placement = GetHCPlacement(money.hard);
									GameManager.instance.ShowPlayhaven(placement, true);
								}
	                         });
        }
    }

    /// <summary>
    /// Grants a pack by drawing a reward gangster with the pack's filters, then shows it in a fresh
    /// PopupGangsterInfoBig that replaces any one already open. The analytics price falls back to 0
    /// when defaultPrice is unset. Nothing happens when pack is null.
    /// </summary>
    private void CompletePack(DataPack pack, CurrencyShopItem item)
    {
        if (pack != null)
        {
                CardGangster gangster = GameManager.instance.profile.GetRewardItem(pack.filterRarity, pack.filterClass, pack.filterColor, pack.filterGangster);
                GameObject popup = WindowManager.instance.GetShownWindow("PopupGangsterInfoBig");
                if (popup != null)
                {
                    WindowManager.instance.CloseWindow(popup);
                }
				PopupGangsterInfoBig popupGangsterInfoBig = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
				popupGangsterInfoBig.SetData(gangster, true, false);

                decimal price = item.defaultPrice.HasValue ? item.defaultPrice.Value : 0;
                GameAnalytics.IAPCompleted(price, item.amount, item.id, item.currency, 
                                           GameManager.instance.profile.level, iapPlace);
        }
    }

	/// <summary>
	/// Defers the grant to a coroutine so it can wait for StartReady; the caller goes on at once.
	/// </summary>
	private void OnTransactionCompleted(string productId, string transactionId, string receiptBase64)
	{
		StartCoroutine(TransactionCompletedShowingProcess(productId, transactionId, receiptBase64));	
	}
	
	/// <summary>
	/// Runs once the UI is ready. An item with a "Pack" + id database entry is granted as a pack;
	/// any other item goes through CompletedIap. A save is then forced, and a wait on the save
	/// counter starts when the save object exists. EndBuy runs even when no shop item matches the
	/// SKU, so the bank popup does not stay in its buying state.
	/// </summary>
	private void TransactionCompleted(string productId, string transactionId, string receiptBase64)
	{
        CurrencyShopItem item = FindCurrencyShopItem(productId);
        if (item != null)
        {
            string dbId = "Pack" + item.id;
            Data dbItem = GameManager.instance.database[dbId];
            if (dbItem != null)
            {
                // If the database entry is not a DataPack, the cast gives null and CompletePack
                // grants nothing.
                DataPack pack = dbItem as DataPack;
                CompletePack(pack, item);
            }
            else
            {
                CompletedIap(item, productId);
            }
            AStats.MobileAppTracking.TrackAction("iap_purchased");

            GameManager.instance.SaveIAPImmediately();
			if (GameSpyObject.Instance != null) {
				_waitingSave = true;
				StartCoroutine(ProcessSaveIap(GameSpyObject.Instance.SaveCounter, productId));
			}
        }

        EndBuy();
	}
	
	/// <summary>
	/// Polls once per frame until _readyToShow is true, processes the purchase once, then ends.
	/// Purchases that complete while StopReady is in effect queue up as separate waiting
	/// coroutines.
	/// </summary>
	private IEnumerator TransactionCompletedShowingProcess(string productId, string transactionId, string receiptBase64)
	{
		while (true)
		{
			if (_readyToShow)
			{
				TransactionCompleted(productId, transactionId, receiptBase64);
				break;
			}
			
			yield return null;
		}
		
        yield return null;
	}
	
	/// <summary>
	/// Waits until the save object's counter passes the value captured before the save, or until
	/// Reset clears _waitingSave, or ends once the save object is gone.
	/// </summary>
	private IEnumerator ProcessSaveIap(int saveCounter, string productId)
	{
        while (true)
        {
            if (!_waitingSave)
            {
                break;
            }
			if (GameSpyObject.Instance != null && saveCounter < GameSpyObject.Instance.SaveCounter)
			{
				break;
			}
			
            yield return null;
        }
		
        yield return null;
	}
	
    /// <summary>
    /// Drops any pending save wait and unhooks the purchase events.
    /// </summary>
    public void Reset()
    {
        _waitingSave = false;

        StopProcessing();
    }    
	
	/// <summary>
	/// Ends the buy flow before the cancel message is shown. Pressing OK on that message may show a
	/// placement, and no message appears when IsBuildAmazon is true. Analytics are sent only when
	/// the SKU maps to a shop item.
	/// </summary>
	private void OnTransactionCancelled(string productId)
	{
        EndBuy();
		
        string message = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_IAP_CANCELED");
        if (!AJavaTools.Properties.IsBuildAmazon())
            ErrorPopup(message, true);

        CurrencyShopItem item = FindCurrencyShopItem(productId);
        if (item != null)
        {
            GameAnalytics.IAPPurchaseCancelled(item.defaultPrice.Value, item.amount, 
                                               item.id, item.currency, GameManager.instance.profile.level);
        }
    }
	
	/// <summary>
	/// Same flow as a cancel, but with the failure text and no placement after OK. The error code
	/// is reported as given; the plugin handler always passes 0.
	/// </summary>
	private void OnTransactionFailed(string productId, string errorMessage, int errorCode)
	{
        EndBuy();
		
        string message = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_IAP_FAILED");
		if (!AJavaTools.Properties.IsBuildAmazon())
			ErrorPopup(message, false);
		
		CurrencyShopItem item = FindCurrencyShopItem(productId);
		if (item != null)
		{
			GameAnalytics.IAPFailed(item.defaultPrice.Value, item.amount,
                                               item.id, item.currency, GameManager.instance.profile.level,
				errorCode.ToString());
		}
	}

    /// <summary>
    /// Prefers the mini bank object in the scene and falls back to the shown full bank window.
    /// Returns null when neither is present.
    /// </summary>
    private PopupBankBase GetPopupBank()
    {
        GameObject popupBank = GameObject.Find("PopupBankMini");
        if (popupBank == null)
            popupBank = WindowManager.instance.GetShownWindow("PopupBank");
        if (popupBank != null)
            return popupBank.GetComponent<PopupBankBase>();

        return null;
    }

	/// <summary>
	/// Initialises the plugin with its MobileAppTrackingRevenueTracking option off; subscription
	/// revenue is reported by this class in HandlePurchasePending.
	/// </summary>
	public void Awake()
	{
		Zenmetor.Plugins.AInAppPurchase.InAppPurchaseProperties properties = new Zenmetor.Plugins.AInAppPurchase.InAppPurchaseProperties(){MobileAppTrackingRevenueTracking=false};
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.Init(properties);
	}

	public void OnDestroy()
	{
		Unregister();
	}

    /// <summary>
    /// Marks that a purchase was started here and requests it from the store: a SKU containing
    /// ".sub." anywhere is requested as a subscription, any other SKU as an in-app purchase. The
    /// bank popup enters its buying state right after the request, and the result arrives later
    /// through the plugin events.
    /// </summary>
    public void StartTransaction(string productId)
	{
		_transactionStarted = true;
        if (productId.IndexOf(".sub.") != -1)
		{
			Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(productId, Zenmetor.Plugins.AInAppPurchase.ItemType.Subscription);
		}
		else
		{
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(productId, Zenmetor.Plugins.AInAppPurchase.ItemType.InAppPurchase);
		}
	
		OnTransactionStarted(productId);
	}
	
	/// <summary>
	/// Handles a receipt from the store. An in-app receipt is confirmed right away, while the grant
	/// waits in a coroutine until ready. A subscription receipt is wrapped in a JSON object with
	/// nonce -100 and the receipt data as its only order, passed to the wallet, and the buy flow
	/// ends. A receipt of any other type is logged as an error, the flow ends, and the receipt is
	/// not confirmed.
	/// </summary>
	private void HandlePurchasePending(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e)
	{
		Zenmetor.Plugins.AInAppPurchase.Receipt receipt = e.Receipt;
		
		string sku = receipt.SKU;
		Zenmetor.Plugins.AInAppPurchase.ItemType type = receipt.Type;
		// A bit test, so a type that carries the InAppPurchase flag together with others still
		// takes this branch.
		if ((type & Zenmetor.Plugins.AInAppPurchase.ItemType.InAppPurchase) != 0)
        {
			OnTransactionCompleted(sku, string.Empty, string.Empty);
			receipt.Confirm();
		}
		else if (type == Zenmetor.Plugins.AInAppPurchase.ItemType.Subscription)
		{
			string jsonToString = string.Format("{{\"nonce\":{0}, \"orders\":[{1}]}}", "-100", receipt.Data);
			GWallet.Subscribe(jsonToString, Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.UserID);
			EndBuy();
			receipt.Confirm();
			if (_transactionStarted)
			{

				// For Zenmetor advert sessions.
				if (Zenmetor.Plugins.AAds.SessionMFacade.Supported)
				{
					Zenmetor.Plugins.AAds.SessionMFacade.LogAction("BTG2_ACHIEVE_HC_PURCHASED");
				}

				// Revenue Tracking
				System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(
						sku, @"\.sub\.(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				double subscriptionRevenue = 0;
				if (match.Success && double.TryParse(match.Groups[1].Value, out subscriptionRevenue))
				{
					subscriptionRevenue /= 100;
				}

				MatRevenueTracking.TrackRevenue(subscriptionRevenue);
				// Converts back to whole cents for the analytics service: 4.99 gives 499.
				int subscriptionRevenueCent = (int)(subscriptionRevenue * 1000) / 10;
				Zenmetor.Kontagent.Kontagent.RevenueTracking(subscriptionRevenueCent);
			}
		}
		else
		{
			// Error.
			string message = string.Format("Unexpected item type (sku={0}, type={1})", sku, receipt.Type);
			Debug.LogError(message);
			EndBuy();
		}
	}
	
	/// <summary>
	/// Receipts the plugin reports from a query of earlier purchases are ignored, so only a live
	/// purchase shows a failure.
	/// </summary>
	private void HandlePurchaseFailed(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e)
	{
		if (e.IsQueried)
		{
			// Display nothing
		}
		else
		{
			OnTransactionFailed(e.SKU, e.Message, 0);
		}
	}
	
	/// <summary>
	/// As with failures, cancellations from a query are ignored.
	/// </summary>
	private void HandlePurchaseCancelled(object sender, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs e)
	{
		if (e.IsQueried)
		{
			// Display nothing
		}
		else
		{
			OnTransactionCancelled(e.SKU);
		}
	}

    /// <summary>
    /// On a successful reply it reads the device locale and currency code through the Android Java
    /// API; if that throws, the code stays empty and the country falls back to the system language.
    /// Each item with a price is sent as a price sample to analytics and stored in iapItems,
    /// replacing any earlier entry for the same SKU. Validation ends whether or not the reply
    /// succeeded.
    /// </summary>
    private void HandleStoreItemsReceived(object sender, Zenmetor.Plugins.AInAppPurchase.StoreItemsReceivedEventArgs e)
    {
        if (e.Status == Zenmetor.Plugins.AInAppPurchase.ResponseStatus.Successful)
        {
            string currencyCode = string.Empty;
			string country = string.Empty;
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject tempResourceObj = jo.Call<AndroidJavaObject>("getResources");
                AndroidJavaObject rConf = tempResourceObj.Call<AndroidJavaObject>("getConfiguration");
                AndroidJavaObject locale = rConf.Get<AndroidJavaObject>("locale");
            	
				country = locale.Call<string>("toString");	
				
                AndroidJavaClass curClass = new AndroidJavaClass("java.util.Currency");
                AndroidJavaObject myCurrency = curClass.CallStatic<AndroidJavaObject>("getInstance", locale);
                currencyCode = myCurrency.Call<string>("getCurrencyCode");
            }
            catch (System.Exception) { 
            }
			
			if (string.IsNullOrEmpty(country))
			{
				country = Application.systemLanguage.ToString();
			}
			
			IList<Zenmetor.Plugins.AInAppPurchase.ItemDescription> items = e.Items;
			foreach (Zenmetor.Plugins.AInAppPurchase.ItemDescription item in items)
			{
				if (!string.IsNullOrEmpty(item.Price))
				{
					string sku = item.SKU;
					string title = item.Title;
					string description = item.Description;
					string price = item.Price;
					Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add ("price", price);
					// The sample records the system language, not the locale found above.
					dict.Add ("country", Application.systemLanguage.ToString());
					Zenmetor.Kontagent.Kontagent.LogEvent(sku, "AInAppPurchase", "PRICE_SAMPLES", null, null, null ,dict);

						
					// Swaps the won sign for a trailing " WON" before parsing, so the stored price
					// text uses that word.
					if (price.IndexOf("₩") != -1)
					{
						price = price.Replace("₩", string.Empty).Trim();
						price +=" WON";
					}
					
					Zenmetor.Plugins.AInAppPurchase.ItemType type = item.Type;
					
	                if (sku != null)
	                {
	                    decimal priceDecimal = 0;
	                    string priceString = string.Empty;
	                    string priceSymbol = string.Empty;

						// Splits the price text: digits and dots form the number and every other
						// character, commas and spaces included, goes to the symbol. For example,
						// "€0.99" gives 0.99 and "€".
						for (int i=0; i< price.Length; i++) {
							if (char.IsDigit(price[i]) || price[i] == '.') {
								priceString += price[i];
							}
							else {
								priceSymbol += price[i];
							}
						}
						priceSymbol = priceSymbol.Trim();
						decimal.TryParse(priceString, out priceDecimal);

	                    // The market symbol is the device currency code when one was found,
	                    // otherwise the parsed symbol.
	                    string priceMarketSymbol = string.IsNullOrEmpty(currencyCode) ? priceSymbol : currencyCode;
						Zenmetor.IAP.Product product = new Zenmetor.IAP.Product(title, description, sku, 
							priceDecimal, price, priceSymbol, priceMarketSymbol, country);
						
						if (iapItems.ContainsKey(sku))
						{
							iapItems[sku] = product;
						}	
						else
						{
							iapItems.Add(sku, product);
						}
	                }
				}
			}
        }

        if (isValidating)
        {
            OnProductValidated(e.Status == Zenmetor.Plugins.AInAppPurchase.ResponseStatus.Successful);
        }
    }	
}
