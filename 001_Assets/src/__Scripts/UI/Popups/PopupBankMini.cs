/*
 * Shows a small bank popup offering up to three currency packs that cover the amount passed to
 * SetData. Awake wires the buttons and builds the three panels, then SetData picks the shop items
 * in CreateList and places them in FillItems, in that order. _itemList is shared between the two
 * and drives both the offer text and how many panels stay visible. Closing releases the panels and
 * the icon texture, then invokes actionPopupClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupBankMini : PopupBankBase
{
	private const int _NUM_PANELS = 3;

	private const int _PANEL_WIDTH = 56;

	public SlicedButtonView buttonClose;

	public SlicedButtonView buttonTapjoy;

	public SpriteText textTitle;

	public SpriteText textOffer;

	public SpriteText buttonText;

	public Action actionPopupClosed;

	public Transform pvtItems;

	public SimpleSprite tapjoyIcon;

	private string _textOfferPattern;

	private Texture2D _texIcon;

	private TextureStorage _textureStorage;

	private ShopConfigGroup _shopConfigGroup;

	private string tapjoyIconName = "Icons/Store/gold_getfreegold";

	private List<ShopConfigItem> _itemList = new List<ShopConfigItem>();

	/// <summary>
	/// Fixed pool of panels created once in Awake; its length also caps how many items CreateList
	/// keeps.
	/// </summary>
	private CurrencyStoreFrontItem[] panels = new CurrencyStoreFrontItem[3];

	private void Awake()
	{
		// The texture storage is cached here because SetData and ReleaseData both use it to load
		// and unload _texIcon.
		_textureStorage = GameManager.instance.textureStorage;
		buttonClose.SetAction(Close);
		buttonTapjoy.SetAction(OnGetFreeGold);
		buttonText.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GET_FREE_GOLD");
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i] = base.CreatePrefab<CurrencyStoreFrontItem>("StoreCurrency", pvtItems);
		}
		InitBankElements();
	}

	private void Start()
	{
		GameObject gameObject = buttonTapjoy.transform.FindChild("View").gameObject;
		SlicedTensileSprite component = gameObject.GetComponent<SlicedTensileSprite>();
		// Runs in Start, after Awake has set the localized label, so the button background is
		// stretched to the width of the real text.
		component.SetInnerWidth(buttonText.GetWidth(buttonText.Text));
	}

	public void SetData(Money money)
	{
		ShopConfig shopConfig = GameManager.instance.GetShopConfig();
		_shopConfigGroup = shopConfig.groups[0];
		textTitle.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BANK_MINI_TITLE"), money.ToIconString());
		_textOfferPattern = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BANK_MINI_MESSAGE");
		// A blank placeholder for the offer line; CreateList replaces it with the first picked
		// item's amount when it finds any item.
		textOffer.Text = string.Format(_textOfferPattern, " ");
		Dialogs.SetBlockActivity(false);
		// Marks purchases made from this popup as coming from the "game" place.
		GameManager.instance.iapProcessor.iapPlace = "game";
		// CreateList must run before FillItems, which reads the _itemList it fills.
		CreateList(money);
		FillItems();
		object loadedTexture = Resources.Load(tapjoyIconName);
		Texture2D logo = loadedTexture as Texture2D;
		_textureStorage.LoadTexture(ref _texIcon, tapjoyIcon, logo);
	}

	private void CreateList(Money money)
	{
		// Cleared first so a repeated SetData does not append to the previous selection.
		_itemList.Clear();
		if (_shopConfigGroup != null)
		{
			CurrencyShopItem currencyShopItem = null;
			ShopConfigGroup.Reference[] itemRefs = _shopConfigGroup.itemRefs;
			ShopConfigGroup.Reference[] array = itemRefs;
			foreach (ShopConfigGroup.Reference reference in array)
			{
				CurrencyShopItem currencyShopItem2 = reference.item as CurrencyShopItem;
				// Items whose product id contains this marker are skipped entirely and never count
				// as candidates.
				if (currencyShopItem2.productId.IndexOf("com.zenmetor.btg2.fake") != -1)
				{
					continue;
				}
				float currency = money.GetCurrency(currencyShopItem2.currency);
				// Only items in a currency the requested amount actually uses are considered. The
				// largest of them is remembered as a fallback, and an item is offered only if its
				// amount exceeds the request. Example: 50 gold requested with 20, 100 and 500 gold
				// packs gives the list 100, 500.
				if (currency > 0f)
				{
					if (currencyShopItem == null || currencyShopItem.amount < currencyShopItem2.amount)
					{
						currencyShopItem = currencyShopItem2;
					}
					if (currencyShopItem2.amount > currency)
					{
						_itemList.Add(reference.item);
					}
				}
				if (_itemList.Count >= panels.Length)
				{
					break;
				}
			}
			// If no pack exceeds the request, for example 50 gold with packs of 20 and 40, the
			// single largest pack seen, 40, is offered instead.
			if (_itemList.Count == 0 && currencyShopItem != null)
			{
				_itemList.Add(currencyShopItem);
			}
			if (_itemList.Count > 0)
			{
				CurrencyShopItem currencyShopItem3 = _itemList[0] as CurrencyShopItem;
				Money money2 = new Money(currencyShopItem3.amount, currencyShopItem3.currency);
				textOffer.Text = string.Format(_textOfferPattern, money2.ToIconString());
			}
		}
	}

	private void FillItems()
	{
		// Centers the used panels 56 units apart: 3 items start at -56 and give -56, 0, 56, and 1
		// item sits at 0.
		float num = (float)(-(_itemList.Count - 1)) * 0.5f * 56f;
		for (int i = 0; i < panels.Length; i++)
		{
			if (i < _itemList.Count)
			{
				CurrencyStoreFrontItem currencyStoreFrontItem = panels[i];
				currencyStoreFrontItem.transform.localPosition = new Vector3(num, 0f, 0f);
				num += 56f;
				currencyStoreFrontItem.Init(_itemList[i], 1, null);
			}
			else
			{
				// Panels beyond the item count are deactivated rather than destroyed, so the pool
				// size stays fixed.
				panels[i].gameObject.SetActiveRecursively(state: false);
			}
		}
	}

	private void OnGetFreeGold()
	{
		Helpers.ProcessGetFreeGold();
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		CallAction(ref actionPopupClosed);
	}

	public override void ReleaseData()
	{
		CurrencyStoreFrontItem[] array = panels;
		foreach (CurrencyStoreFrontItem currencyStoreFrontItem in array)
		{
			currencyStoreFrontItem.ReleaseData();
		}
		_textureStorage.UnloadTexture(ref _texIcon);
	}

	public override bool IsBackground()
	{
		return false;
	}
}
