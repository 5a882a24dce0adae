/*
 * Shop tile for one card pack. SetData lays out the name, info, cost, an optional struck-out price
 * from replacePack, a banner and the icon, and ReleaseData unloads the icon texture. Update shows
 * a countdown while the shop item has override time left. OnHire is bound to the hire button in
 * Awake and checks money and gang space. On success it draws a reward card, spends the cost, logs
 * analytics, advances mastery and pack chain, saves, and passes the card to actionHire; on failure
 * it shows the matching popup.
 */
using UnityEngine;

/// <summary>
/// Card pack view.
/// </summary>
public class CardPackView : CardViewBase
{
	public const float CARD_PACK_WIDTH = 138.5938f;
	public SimpleSprite imageIcon;
	public SlicedButtonView buttonHire;
	public SpriteText textName;
	public SpriteText textInfo;
	public SpriteText textCost;
	public SpriteText textLine;
	public TextConcat tcInfo;
	public GameObject pvtExpire;
	public SpriteText textExpireTime;
	public GameObject pvtOneTimeOffer;
	public SlicedTensileSprite imageOneTimeOffer;
	public SpriteText textOneTimeOffer;
	
	private Texture2D _texPortrait;	
	private TextureStorage _textureStorage;
	private DataPack _data;
	private PackShopItem _shopItem;
	
	/// <summary>
	/// Category name passed to pack-purchase analytics.
	/// </summary>
	private string _analyticsCategoryName;
	
	public DataPack data
	{
		get { return _data; }
	}
	
	/// <summary>
	/// Receives the drawn card after a successful hire.
	/// </summary>
	public System.Action<CardGangster> actionHire;

	private void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
		buttonHire.SetAction(OnHire);
	}

	public void SetData(DataPack data, PackShopItem shopItem, string analyticsCategoryName)
	{
		_data = data;
		_shopItem = shopItem;
		
		_analyticsCategoryName = analyticsCategoryName;

		string infoStr = Zenmetor.Localization.Strings.GetString(_data.info);
		// The line over the replacement price is shown only when replacePack exists.
		textLine.gameObject.SetActiveRecursively(_data.replacePack != null);
		if (_data.replacePack != null)
		{
			infoStr += " ";		
			// textInfo is used briefly to measure the info text (with its trailing space) and the
			// cost text separately, so the line sits at the middle of the cost part. For example,
			// info 120 and cost 40 give x = 140.
			textInfo.Text = infoStr;
			float infoWidth = textInfo.TotalWidth;
			
			string costStr = _data.replacePack.cost.ToIconString();
			textInfo.Text = costStr;
			float costWidth = textInfo.TotalWidth;
			
			textLine.transform.localPosition = new Vector3(infoWidth + costWidth * 0.5f, 0, -1f);
			
			infoStr += costStr;
		}
		else
		{
			// Without a replacement price, the line's x is half the icon width.
			textLine.transform.localPosition = new Vector3(imageIcon.width * 0.5f, 0, 0);			
		}
		
		textName.Text = Zenmetor.Localization.Strings.GetString(_data.name);
		textInfo.Text = infoStr;
		textCost.Text = _data.cost.ToIconString();
		tcInfo.Reposition();
		// Added after Reposition so the line follows the info text's final offset in both
		// branches.
		textLine.transform.localPosition += textInfo.transform.localPosition;

		// Loaded by ref into _texPortrait so that ReleaseData can unload the same texture.
		_textureStorage.LoadTexture(ref _texPortrait, imageIcon, _data.LoadIcon());

		buttonHire.SetContentText(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HIRE_HIRE_BTN"));
		// Stays hidden until Update finds override time left.
		pvtExpire.SetActiveRecursively(false);
		
		pvtOneTimeOffer.SetActiveRecursively(!string.IsNullOrEmpty(_data.banner));
		if (!string.IsNullOrEmpty(_data.banner))
		{
			textOneTimeOffer.Text = Zenmetor.Localization.Strings.GetString(_data.banner);
			// Banner background width is the text width plus the text's left inset on both sides,
			// e.g. text 80 and inset 10 give 100.
			imageOneTimeOffer.SetWidth(textOneTimeOffer.TotalWidth + textOneTimeOffer.transform.localPosition.x * 2);
		}
	}
	
	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texPortrait);	
	}

	#region internal logic

	private void OnHire()
	{
		PlayerProfile profile = GameManager.instance.profile;
		// During the "StepRecruit" tutorial step, hiring goes ahead without enough money; the
		// second money check below then skips spending.
		if (profile.IsMoneyEnough(_data.cost) || Tutorial.GetStepName() == "StepRecruit")
		{
			// With a full gang, a popup offers three choices: buy more slots, go to the train
			// page, or go to the sell page.
			if (profile.CheckGangFilled())
			{
				MenuManager menu = MenuManager.instance;
				PopupSimple popup = WindowManager.instance.ShowSimplePopup();
				popup.Init(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_MSG"),
								Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN1"), delegate { OnShowMoreSlotPopup(); },
								Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN2"), delegate {
									menu.GoGangAtPage(TAB_PAGE.TRAIN);
								},
								Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN3"), delegate {
									menu.GoGangAtPage(TAB_PAGE.SELL);
								});
				popup.InitCloseButton(null);
			}
			else
			{
				// The reward is drawn before spending, filtered by the pack's rarity, class,
				// colour and gangster filters.
				CardGangster card = profile.GetRewardItem(_data.filterRarity, _data.filterClass, _data.filterColor, _data.filterGangster);

				if (profile.IsMoneyEnough(_data.cost))
				{
					profile.SpendMoney(_data.cost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, _data.name);
				}

				GameAnalytics.MoneySpend(_data.cost, GameManager.instance.profile.level, _data.id);

				if (Tutorial.Completed() && _data.cost.hard > 0 && Zenmetor.Plugins.AAds.SessionMFacade.Supported) {
					Zenmetor.Plugins.AAds.SessionMFacade.LogAction("BTG2_ACHIEVE_ELITE_GANGSTER_PURCHASED");
				}

				// Packs whose requiredMastery is not -1 increase the profile's packMastery by one.
				if (_data.requiredMastery != -1)
				{
					profile.packMastery++;
				}

				// The chain is looked up by the pack's chain id, and a null result skips
				// progression.
				PackChain chain = GameManager.instance.profile.packProgression.GetItem(_data.chain);			
				if (chain != null)
				{
					chain.Progress(_data.maxPurchases);
				}

				// Progress is saved before analytics and the actionHire callback run.
				GameManager.instance.SaveProgressImmediately();

				GameAnalytics.StorePackPurchased(_data, card, GameManager.instance.profile.level, _analyticsCategoryName);

				if (actionHire!= null)
				{
					actionHire(card);
				}
			}
		}
		else
		{
			// Costs that include points only show a message. Other costs open the mini bank with
			// the missing amount, unless Dialogs suppresses it.
			if (_data.cost.points > 0)
			{
				WindowManager.instance.ShowSimplePopup().Init(string.Empty,
							string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HIRE_NOT_ENOUGH_MONEY"), _data.cost.GetName()),
							Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
			}
			else
			{
				GameManager.instance.ShowPlayhaven("insufficient_funds_closed_in_store", true);
				Money deficitMoney = profile.GetDeficitMoney(_data.cost);
				if (!Dialogs.DisableNetworkMiniBankPopup(deficitMoney))
				{
					PopupBankMini popup = WindowManager.instance.ShowWindow<PopupBankMini>("PopupBankMini");
					popup.SetData(deficitMoney);
				}
			}
		}
	}

	private void OnShowMoreSlotPopup()
	{
		// Buying slots is offered only while the inventory limit is below gangSlotMax.
		if (GameManager.instance.profile.gangstersInventory.limit < GameManager.instance.consts.gangSlotMax)
		{
			Dialogs.OnShowMoreSlotPopup(() => OnShowAdditionalSlotsAdded());
		}
		else
		{
			Dialogs.ShowGangLimitAchieved();
		}
	}

	private void OnShowAdditionalSlotsAdded()
	{
		WindowManager.instance.ShowSimplePopup().Init(string.Empty, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HIRE_ADDITIONAL_SLOTS_ADDED_MSG"),
		                                              Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
	}

	#endregion

	private void Update()
	{
		System.DateTime time = Utils.GetCurTime();

		// A positive override time shows the timer, and zero or less hides it.
		System.TimeSpan timeLeft = _shopItem.GetOverrideTimeLeft(time);
		if (timeLeft > System.TimeSpan.Zero)
		{
			string timeText = string.Empty;

			// The active state is toggled only when it changes, so recursive activation does not
			// repeat every frame.
			if (!pvtExpire.active)
			{
				pvtExpire.SetActiveRecursively(true);
			}

			// A day or more shows whole days. Anything shorter shows hh:mm:ss with truncated
			// parts, e.g. 5h 3m 7.9s gives 05:03:07.
			int days = (int)timeLeft.TotalDays;
			if (days >= 1)
			{
				timeText = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_LEFT_SALE_DAYS"), days);
			}
			else
			{
				timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeft.TotalHours,
				                         (int)timeLeft.TotalMinutes % 60, (int)timeLeft.TotalSeconds % 60);
			}
			
			textExpireTime.Text = timeText;
		}
		else
		{
			if (pvtExpire.active)
			{
				pvtExpire.SetActiveRecursively(false);
			}
		}
	}
}
