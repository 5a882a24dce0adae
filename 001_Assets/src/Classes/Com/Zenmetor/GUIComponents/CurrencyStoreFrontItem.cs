/*
 * Builds one store-front entry from a CurrencyShopItem and wires its buttons. Init picks one of
 * three setups from substrings of productId: the tapjoy objects with an action supplied by the
 * caller, an in-game purchase paid in game money that adds gang or friend slots, or a real in-app
 * purchase whose price and availability come from GameManager's IAP processor once it has
 * validated. Awake must run before Init, since the setups use the cloned sale marker and the
 * shared TextureStorage. Update keeps the marker's timer current, and ReleaseData removes the
 * processor handler and the icon's texture reference.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class CurrencyStoreFrontItem : MonoBehaviour{
	public TextScale textDesc;
	public SpriteText textDescAdd;
	public TextScale label;
	public SlicedButtonView buyButton;
	public SlicedButtonView tapjoyButton;
	public SimpleSprite imageIcon;
	public SimpleSprite tapjoyImageIcon;
	public GameObject loadingIndicator;
	public GameObject content;
	public GameObject tapjoy;
	public GameObject iap;
	public PackedSprite notAvailable;
	public SaleMarker saleMarkerPrefab;
	public Transform pvtSaleMarker;
	
	private CurrencyShopItem _currency;
	private TextureStorage _textureStorage;
	private Texture2D _texIcon;
	private SaleMarker _saleMarker;
	
	void Awake(){
		// The marker is cloned from the prefab and placed at the origin of pvtSaleMarker, so each
		// entry owns its own marker instance.
		_saleMarker = ((GameObject)GameObject.Instantiate(saleMarkerPrefab.gameObject)).GetComponent<SaleMarker>();
		_saleMarker.transform.parent = pvtSaleMarker;
		_saleMarker.transform.localPosition = Vector3.zero;
		
		_textureStorage = GameManager.instance.textureStorage;
	}
	
	public void Init(ShopConfigItem item, int index, Action tapjoyAction){
		_currency = item as CurrencyShopItem;
		
		// A productId containing the fake tapjoy pack id counts as non-IAP, and the tapjoy and iap
		// object trees are switched on and off as opposites.
		bool isIap = _currency.productId.IndexOf("com.zenmetor.btg2.fake.tajoy_pack") == -1;
		
		tapjoy.SetActiveRecursively(!isIap);
		iap.SetActiveRecursively(isIap);
		
		if(!isIap){
			InitTapjoyIap(tapjoyAction);
		}
		else{
			textDescAdd.gameObject.SetActiveRecursively(false);
			
			// Among IAP ids, those containing the fake gameiap id are bought with game money; all
			// others go through the store processor.
			if(_currency.productId.IndexOf("com.zenmetor.btg2.fake.gameiap") != -1){
				InitGameIap();
			}
			else{
				InitIap();
			}
		}
	}
	
	/// <summary>
	/// The cost comes from defaultPrice cast to int, or 1 when defaultPrice has no value. Currency
	/// "h" puts it in Money's second argument, and any other code puts it in the first.
	/// </summary>
	private Money GetPriceMoney(){
		Money money = null;
		int price = (int)(_currency.defaultPrice.HasValue ? _currency.defaultPrice.Value : 1);
		
		if(_currency.currency == "h"){
			money = new Money(0, price);
		}
		else{
			money = new Money(price, 0);
		}
		
		return money;
	}
	
	/// <summary>
	/// Uses the same currency split as GetPriceMoney, but for the amount the item grants rather
	/// than its cost.
	/// </summary>
	private Money GetMoney(){
		Money money = null;
		if(_currency.currency == "h"){
			money = new Money(0, _currency.amount);
		}
		else{
			money = new Money(_currency.amount, 0);
		}
		return money;
	}
	
	private void InitGameIap(){
		SetLoadingActivity(false);
		notAvailable.Hide(true);
		buyButton.SetAction(new Action(OnBuyGameIap));
		// Loading through TextureStorage raises the icon's usage count, and ReleaseData lowers it
		// again.
		_textureStorage.LoadTexture(ref _texIcon, imageIcon, Resources.Load(_currency.icon) as Texture2D);
		
		// The description is set only for ids containing slots or friends; other gameiap ids keep
		// their existing text.
		if(_currency.productId.LastIndexOf("slots") != -1){
			textDesc.Text = Strings.GetStringFormat("IDS_TEXTS_ADD_SLOTS_LINE", _currency.amount);
		}
		else if(_currency.productId.LastIndexOf("friends") != -1){
			textDesc.Text = Strings.GetStringFormat("IDS_TEXTS_ADD_FRIENDS_LINE", _currency.amount);
		}
		
		Money money = GetPriceMoney();
		
		label.Text = money.ToIconString();
		_saleMarker.SetVisible(_currency.IsOnSale());
		
		if(_currency.IsOnSale()){
			// Subscriptions always show 50 on the marker, and other items show salePercent.
			if(_currency.IsSubscription()){
				_saleMarker.SetData(50);
			}
			else{
				_saleMarker.SetData(_currency.salePercent);
			}
		}
	}
	
	private void InitTapjoyIap(Action tapjoyAction){
		textDescAdd.Text = Money.STR_COLOR_HC + Strings.GetString("IDS_TEXTS_FREE_GOLD");
		tapjoyButton.SetAction(tapjoyAction);
		_textureStorage.LoadTexture(ref _texIcon, tapjoyImageIcon, Resources.Load(_currency.icon) as Texture2D);
	}
	
	private void InitIap(){
		// When IsBuildTStore is true, the button first opens a confirmation popup, and that
		// popup's yes button calls OnBuyIap.
		if(AJavaTools.Properties.IsBuildTStore()){
			buyButton.SetAction(new Action(ShowIapConfirmation));
		}
		else{
			buyButton.SetAction(new Action(OnBuyIap));
		}
		
		notAvailable.Hide(true);
		_textureStorage.LoadTexture(ref _texIcon, imageIcon, Resources.Load(_currency.icon) as Texture2D);
		
		Money money = GetMoney();
		if(_currency.IsSubscription()){
			// A subscription adds half its amount using integer division, e.g. amount 101 shows
			// the money string followed by + 50.
			textDesc.Text = money.ToIconString() + " + " + (_currency.amount / 2);
		}
		else{
			textDesc.Text = money.ToIconString();
		}
		
		Btg2IAPProcessor processor = GameManager.instance.iapProcessor;
		
		// While the processor is still validating, content stays hidden behind the loading
		// indicator and OnValidated is subscribed below; otherwise availability is applied at
		// once.
		if(processor.isValidating){
			SetLoadingActivity(true);
		}
		else{
			OnValidated(processor);
		}
		
		if(processor.isValidating){
			processor.onValidated += OnValidated;
		}
	}
	
	private void OnValidated(Btg2IAPProcessor processor){
		// Removing itself first makes the handler run once per subscription, and removing a
		// handler that was never added does nothing.
		processor.onValidated -= OnValidated;
		if(this.gameObject == null || !this.gameObject.active)
			return;
		SetLoadingActivity(false);
		// With no matching store product, the entry is replaced by the not-available sprite and
		// the failure is reported to analytics.
		if(_currency.FindInAppPurchaseProduct() == null){
			content.SetActiveRecursively(false);
			notAvailable.Hide(false);
			buyButton.SetVisible(false);
			imageIcon.Hide(true);
			_saleMarker.SetVisible(false);
			
			GameAnalytics.IAPValidationFailed(_currency.defaultPrice.Value, _currency.amount, _currency.id, _currency.currency, GameManager.instance.profile.level);
		}
		else{
			notAvailable.Hide(true);
			_saleMarker.SetVisible(_currency.IsOnSale());
			label.Text = _currency.GetPriceAsString();
			
			if(_currency.IsOnSale()){
				if(_currency.IsSubscription()){
					_saleMarker.SetData(50);
				}
				else if(_currency.salePercent > 0){
					_saleMarker.SetData(_currency.salePercent);
				}
				else{
					int discount = 100 - (int)(_currency.GetPrice() * 100 / _currency.defaultPrice.Value);
					_saleMarker.SetData(discount);
				}
			}
			
			DateTime now = Utils.GetCurTime();
			TimeSpan timeLeft = _currency.GetOverrideTimeLeft(now);
			
			// Subscriptions hide the countdown; other items show the span returned by
			// GetOverrideTimeLeft.
			if(_currency.IsSubscription()){
				_saleMarker.timer.SetActiveRecursively(false);
			}
			else{
				_saleMarker.SetLeftTime(timeLeft);
			}
		}
	}
	
	/// <summary>
	/// Refreshes the sale countdown every frame while the marker is active, skipping subscriptions
	/// as OnValidated does.
	/// </summary>
	void Update(){
		if(_currency.IsSubscription()){
			return;
		}

		if(_saleMarker.gameObject.active){
			DateTime now = Utils.GetCurTime();
			TimeSpan timeLeft = _currency.GetOverrideTimeLeft(now);
			_saleMarker.SetLeftTime(timeLeft);
		}
	}
	
	private void OnBuySlots(){
		// Slots are offered only below gangSlotMax. The popup shows the amount, the current limit
		// and the maximum, and its confirm button passes control to Dialogs.OnAddMoreSlots.
		if(GameManager.instance.profile.gangstersInventory.limit < GameManager.instance.consts.gangSlotMax){
			Money money = GetPriceMoney();
			if(GameManager.instance.profile.IsMoneyEnough(money)){
				int oldVal = GameManager.instance.profile.gangstersInventory.limit;
				int maxVal = GameManager.instance.consts.gangSlotMax;
				
				PopupSimple popup = WindowManager.instance.ShowSimplePopup();
				popup.Init(
					Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_TITLE"),
					string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_MSG"), _currency.amount, oldVal, maxVal),
					string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_BTN"), money.ToIconString()),
					delegate(){
						Dialogs.OnAddMoreSlots(null);
					}
				);
				popup.InitCloseButton(null);
			}
			else{
				//Playhaven - Insufficient Funds
				GameManager.instance.ShowPlayhaven("insufficient_funds_closed_in_gang", true);
				WindowManager.instance.ShowSimplePopup().Init(
					string.Empty,
					string.Format(Strings.GetString("IDS_TEXTS_HIRE_NOT_ENOUGH_MONEY"), money.GetName()),
					Strings.GetString("IDS_TEXTS_BTN_OK"),
					null
				);
			}
		}
		else{
			Dialogs.ShowGangLimitAchieved();
		}
	}
	
	/// <summary>
	/// Runs when the friends popup is confirmed: it grants the slots, debits the cost, logs
	/// analytics with the cost's hard part, then saves progress right away.
	/// </summary>
	private void BuyFriends(int num, Money cost){
		Helpers.AddMoreFriendSlots(num);
		
		GameManager.instance.profile.SpendMoney(cost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "FriendsSlots");
		GameAnalytics.MoneySpend(cost, GameManager.instance.profile.level, "MoreFriends");
		GameAnalytics.HCConsumablePurchased("FriendsSlots", "Store", GameManager.instance.profile.level, cost.hard);

		GameManager.instance.SaveProgressImmediately();
	}
	
	private void OnBuyFriends(){
		// CanPurchaseFriendSlots gates the offer. The message shows the amount and the current
		// maximum number of friends for the player's level.
		if(GameManager.instance.profile.CanPurchaseFriendSlots(_currency.amount)){
			Money money = GetPriceMoney();
			if(GameManager.instance.profile.IsMoneyEnough(money)){
				int oldVal =  GameSpyObject.Instance.FriendsManager.GetMaxNumberOfFriends(
					GameManager.instance.profile.level);
				
				PopupSimple popup = WindowManager.instance.ShowSimplePopup();
				popup.Init(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_TITLE"),
					string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_FRIENDS_MSG"), _currency.amount, oldVal),
					string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_FRIENDS_BTN"), money.ToIconString()),
					delegate{
						// The delegate captures the money computed above, so the amount debited
						// matches the price shown on the button.
						BuyFriends(_currency.amount, money);
					}
				);
				popup.InitCloseButton(null);
			}
			else{
				WindowManager.instance.ShowSimplePopup().Init(
					string.Empty,
					string.Format(Strings.GetString("IDS_TEXTS_HIRE_NOT_ENOUGH_MONEY"), money.GetName()),
					Strings.GetString("IDS_TEXTS_BTN_OK"),
					null
				);
			}
		}
		else{
			Dialogs.ShowFriendsLimitAchieved();
		}
	}
	
	/// <summary>
	/// Routes by the same productId substrings that InitGameIap uses; any other id does nothing.
	/// </summary>
	private void OnBuyGameIap(){
		if(_currency.productId.LastIndexOf("slots") != -1){
			OnBuySlots();
		}
		else if(_currency.productId.LastIndexOf("friends") != -1){
			OnBuyFriends();
		}
	}
	
	private void OnBuyIap(){
		// This reads defaultPrice.Value, so real-money items are expected to carry a defaultPrice.
		GameAnalytics.IAPBuyClicked(_currency.defaultPrice.Value, _currency.amount, _currency.id, _currency.currency, GameManager.instance.profile.level);
		
		Btg2IAPProcessor processor = GameManager.instance.iapProcessor;
		if(processor != null)
			processor.StartTransaction(_currency.productId);
	}
	
	/// <summary>
	/// Call this before discarding the entry. It drops the pending validation handler and this
	/// entry's texture reference, and the icon is unloaded when no other user remains.
	/// </summary>
	public void ReleaseData(){
		Btg2IAPProcessor processor = GameManager.instance.iapProcessor;
		if(processor != null)
			processor.onValidated -= OnValidated;
		
		_textureStorage.UnloadTexture(ref _texIcon);
	}
	
	private void SetLoadingActivity(bool active){
		content.SetActiveRecursively(!active);
		loadingIndicator.SetActiveRecursively(active);
	}
	
	private void ShowIapConfirmation(){
		PopupSimple popup = WindowManager.instance.ShowSimplePopup();
		if(popup != null){
			Money money = GetMoney();
			// The confirmation states the amount granted with its currency name, followed by the
			// store price.
			string moneyString = string.Format("{0} {1}", money.ToString(), money.GetName());
			popup.Init(
				string.Empty,
				string.Format(AJavaTools.UI.GetString("buy_confirmation"), moneyString, _currency.GetPriceAsString()),
				AJavaTools.UI.GetString("notification_prompt_button_yes"),
				delegate(){ 
					OnBuyIap();
				},
				AJavaTools.UI.GetString("notification_prompt_button_no"),
				null
			);
		}
	}
}
