/*
 * Fills the bank store popup with currency packs from the first shop config group, arranged in
 * rows of several cells. SetData must run before the list is shown, because it builds the item
 * list from the group and sizes the scroll list. Each row fill rebuilds the full ordered pack list
 * and then takes that row's slice. When the device supports it, the ordering uses billing
 * recommendations for purchasable items and subscriptions. Closing releases the rows and invokes
 * actionPopupClosed.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Plugins.AInAppPurchase;
using UnityEngine;

public class PopupBank : PopupBankBase
{
	public PageScrollList scrollList;
	public Action actionPopupClosed;
	public Action actionGoTo;
	
	private ShopConfigGroup _shopConfigGroup;
	private List<ShopConfigItem> _itemList = new List<ShopConfigItem>();

	private void Awake()
	{
		scrollList.viewableArea.x = Utils.GetUICameraWidth();
		scrollList.EventFillData = EventFillData;
		scrollList.EventFreeData = EventFreeData;

		InitBankElements();
	}

	public override void SetData()
	{
		ShopConfig shopConfig = GameManager.instance.GetShopConfig();
		// Only the first group is used; CreateList turns its item references into _itemList.
		_shopConfigGroup = shopConfig.groups[0];

		Dialogs.SetBlockActivity(false);
		GameManager.instance.iapProcessor.iapPlace = "store";
		CreateList();
		FillScrollList();
	}

	public override void ReleaseData()
	{
		scrollList.FreeItems();
	}

    /// <summary>
    /// Builds rows and frees them immediately; this method loads no new data.
    /// </summary>
    public override void Preload()
    {
        FillScrollList();
        ReleaseData();
    }

    private void CreateList()
    {
		_itemList.Clear();
        if (_shopConfigGroup != null)
        {
            foreach (ShopConfigGroup.Reference itemRef in _shopConfigGroup.itemRefs)
            {
                _itemList.Add(itemRef.item);
            }
        }
    }

	private void FillScrollList()
	{
		scrollList.FreeItems();
		int cellCount = _itemList.Count;
		if (GWalletHelper.IsDeviceSupported())
		{
            if (GWalletHelper.IsIAPRecommendationAvailable())
            {
                // With recommendations available, the cell count becomes the recommendation count
                // plus 3 extra pack cells, replacing the shop item count.
                cellCount = GWalletHelper.iap_recommendations.Length + 3; // '+3' for packs
            }
            if (AInAppPurchase.IsSubscriptionSupported && GWalletHelper.IsSubscriptionRecommendationAvailable())
            {
                cellCount += GWalletHelper.subscription_recommendations.Length;
            }
        }
		// The row count is (cells + 1) divided by the cells per row; with 2 per row, 7 cells give
		// 4 rows, the last holding one pack.
		scrollList.Init((cellCount + 1) / scrollList._itemPrefab.GetComponent<MultiPrefabsController> ().cellCount);
		scrollList.ScrollToItemIndexInstantly (0);
		scrollList.CenterItems ();
	}

	private void EventFillData(IUIObject container, int index)
	{
		MultiPrefabsController content = container.gameObject.GetComponent<MultiPrefabsController>();
		List<CurrencyShopItem> list = new List<CurrencyShopItem>();
		// A first item with the Tapjoy pack id is placed at the front of the list.
		if (_itemList.Count > 0 && _itemList[0].id == "BTG2_TAPJOY_PACK")
		{
			list.Add(_itemList[0] as CurrencyShopItem);
		}
		// Each character of the ordering string fills the next slot: 'i' for a purchasable pack
		// and 's' for a subscription; other characters are skipped.
		string ordering = AJavaTools.Properties.GetIAPOrdering();
		int countIAP = 0;
		int countSubscription = 0;
		bool bDiscrepanciesSkuCodeSubscription = false;

		for (int titem=0; titem < ordering.Length; titem++)
		{
			if (ordering[titem] == 'i')
			{
				if (GWalletHelper.IsDeviceSupported() && GWalletHelper.IsIAPRecommendationAvailable())
				{
					if (countIAP < GWalletHelper.iap_recommendations.Length)
					{
						GWIAPRecommendation_Unity recom = GWalletHelper.iap_recommendations[countIAP];
						countIAP ++;
						for (int i = 0; i < _itemList.Count; i++)
						{
							CurrencyShopItem csi = _itemList[i] as CurrencyShopItem;
							
							// A shop item matches when its product id is a prefix of the
							// recommended SKU. A differing SKU gets a new item carrying that SKU
							// and the amount parsed from the display URL, or 0 if parsing fails.
							if (recom.m_storeSkuCode.IndexOf(csi.productId) == 0)
							{
								if (recom.m_storeSkuCode != csi.productId)
								{
									CurrencyShopItem rcsi = new CurrencyShopItem();
									csi.Override(rcsi);
									rcsi.productId = recom.m_storeSkuCode;
									int.TryParse(recom.m_displayUrl, out rcsi.amount);
									list.Add(rcsi);
									// A recommended SKU with no matching in-app product flags the
									// recommendations for a refresh once the list is built.
									if (rcsi.FindInAppPurchaseProduct() == null)
									{
										bDiscrepanciesSkuCodeSubscription = true;
									}
								}
								else
								{
									list.Add(csi);
								}
								break;
							}
						}
					}
				}
				else
				{
					// Without recommendations, shop items are taken in shop order, one per 'i'.
					if (countIAP == 0)
					{
						countIAP = 1; // 0 is not used because it is the free gold
					}
					if (countIAP < _itemList.Count)
					{
						CurrencyShopItem csi = _itemList[countIAP] as CurrencyShopItem;
						countIAP ++;
						list.Add(csi);
					}
				}
			}
			else if(ordering[titem] == 's')
			{
				if (GWalletHelper.IsDeviceSupported() && AInAppPurchase.IsSubscriptionSupported && GWalletHelper.IsSubscriptionRecommendationAvailable() && countSubscription < GWalletHelper.subscription_recommendations.Length)
				{
					GWSubscriptionRecommendation_Unity recom = GWalletHelper.subscription_recommendations[countSubscription];
					countSubscription ++;
					// Subscriptions with these price markers are skipped, although they still use
					// up a recommendation.
					if (recom.m_storeSkuCode.IndexOf(".sub.499.") > 0 || recom.m_storeSkuCode.IndexOf(".sub.999.") > 0)
					{
						continue;
					}
					for (int i = 0; i < _itemList.Count; i++)
					{
						CurrencyShopItem csi = _itemList[i] as CurrencyShopItem;
						// Matches the shop item whose product id followed by ".sub." begins the
						// subscription SKU. Its amount comes from the first purchasable
						// recommendation whose SKU starts with that product id.
						if (recom.m_storeSkuCode.IndexOf(csi.productId + ".sub.") == 0)
						{
							CurrencyShopItem rcsi = new CurrencyShopItem();
							csi.Override(rcsi);
							rcsi.productId = recom.m_storeSkuCode;
							if (GWalletHelper.IsIAPRecommendationAvailable())
							{
								for (int j = 0; j < GWalletHelper.iap_recommendations.Length; j++)
								{
									if (GWalletHelper.iap_recommendations[j].m_storeSkuCode.IndexOf(csi.productId) == 0)
									{
										int.TryParse(GWalletHelper.iap_recommendations[j].m_displayUrl, out rcsi.amount);
										break;
									}
								}
							}
							list.Add(rcsi);
							if (rcsi.FindInAppPurchaseProduct() == null)
							{
								bDiscrepanciesSkuCodeSubscription = true;
							}
							break;
						}
					}
				}
			}
		}

		// Remaining shop items from countIAP onward are added only if they are the slot or friend
		// packs.
		for (; countIAP < _itemList.Count; countIAP++)
		{
			if (_itemList[countIAP].id == "BTG2_ADD5SLOTS_PACK" || _itemList[countIAP].id == "BTG2_ADD5FRIENDS_PACK")
			{
				list.Add(_itemList[countIAP] as CurrencyShopItem);
			}
		}

		if (bDiscrepanciesSkuCodeSubscription)
		{
			GameManager.instance.onGWalletBillingRecommendationsChanged();
		}

		for (int i = 0; i < content.cellCount; i++)
		{
			// The row index times the cells per row gives the first list position; for example,
			// row 2 with 2 cells covers positions 4 and 5. Positions past the end of the list set
			// the cell up with -1 instead of data.
			int offset = index * content.cellCount + i;
			if (offset >= list.Count)
			{
				content.Setup(i, -1);
				continue;
			}
			content.Setup(i, 0);
			CurrencyStoreFrontItem data = content.GetCell<CurrencyStoreFrontItem>(i);
			data.Init(list[offset], offset, OnGetFreeGold);
		}
	}

	private void OnGetFreeGold()
	{
		Helpers.ProcessGetFreeGold();
	}

	private void EventFreeData(IUIObject container, int index)
	{
		MultiPrefabsController content = container.gameObject.GetComponent<MultiPrefabsController>();
		for (int i = 0; i < content.cellCount; i++)
		{
			CurrencyStoreFrontItem data = content.GetCell<CurrencyStoreFrontItem>(i);
			if (data != null)
			{
				data.ReleaseData();
			}
		}	
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		if (actionPopupClosed != null)
		{
			actionPopupClosed();
		}
	}

    public override bool IsBackground()
    {
        return true;
    }
}
