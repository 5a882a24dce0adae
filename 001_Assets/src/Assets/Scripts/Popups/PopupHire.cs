/*
 * Runs the hire screen, which has three tabs of card packs. Each tab maps to a shop group. The
 * packs in that group that pass CheckMastery and CheckChain fill two parallel lists, and these
 * lists feed a paged scroll list. Whenever the list snaps, CalculateCurrentPage sets _curDataPack
 * from the item resting at the left edge. UpdateContentCommon then redraws the money text, the tab
 * counters and the HirePackContent preview from that pack. A hire disables the UI and plays the
 * HirePackContent animation. Its shine and finish callbacks show the rarity curtain and then the
 * gangster info popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static AJavaTools;
using Zenmetor.Localization;
using Zenmetor.UnityBuildSystem;

public class PopupHire : WindowBackground
{
    public Action actionPopupClosed;

    public TabButtonView buttonTabGang;
    public TabButtonView buttonTabEGang;
    public TabButtonView buttonTabOffers;

    /// <summary>
    /// Holds the offsets and the flags shared across calls: _fullRefresh is set by RefreshContent
    /// and read later by InitContentCommon to choose between rebuilding and redrawing.
    /// </summary>
    private const int FRAME_GRAY_HEIGHT = 78;
    private const int BUTTON_TAB_OFFSET = 65;

    public PageScrollList scrollListPacks;
    public SlicedSprite frameGray;

    public GameObject pvtContent;
    public SpriteText textCurMoney;

    public GameObject pvtCommon;
    public GameObject pvtCurrentMoney;

    public GameObject pvtList;
    public HirePackContent hirePackContentPrefab;

    public SpriteText textCurPage;

    public GameObject curtain;
    public TextFX textRarity;

    private PlayerProfile _profile;
    private GameManager _gameManager;
    private TAB_PAGE _curTabPage;

    /// <summary>
    /// _packList and _packShopList are parallel: entry i of each describes the same shop item, so
    /// they must always be filled and cleared together.
    /// </summary>
    private List<SelectableCard> _gangsterList = new List<SelectableCard>();
    private List<DataPack> _packList = new List<DataPack>();
    private List<PackShopItem> _packShopList = new List<PackShopItem>();
    private HirePackContent _hirePackContent;
    private bool _fullRefresh;
    private string _packCategoryHCName;
    private string _analyticsCategoryName;
    private DataPack _curDataPack;

    private void Awake()
    {
        // Every tab button routes to SetTabPage with its own page value.
        buttonTabGang.SetAction(SetTabPage, TAB_PAGE.GANG);
        buttonTabEGang.SetAction(SetTabPage, TAB_PAGE.EGANG);
        buttonTabOffers.SetAction(SetTabPage, TAB_PAGE.OFFERS);

        scrollListPacks.viewableArea.x = Utils.GetUICameraWidth();
        scrollListPacks.EventFillData = EventFillPacks;
        scrollListPacks.EventFreeData = EventFreePacks;
        // The spacing is derived from the UI camera width, e.g. a width of 480 gives (480 -
        // 138.5938) * 0.5 - 1 ≈ 169.7.
        scrollListPacks.extraEndSpacing = (Utils.GetUICameraWidth() - 138.5938f) * 0.5f - 1f;
        // Each snap of the list reselects the current pack and redraws the page indicator.
        scrollListPacks.AddItemSnappedDelegate(CalculateCurrentPage);

        // A single HirePackContent instance is created here and reused for every preview and hire
        // animation.
        _hirePackContent = CreatePrefab<HirePackContent>(hirePackContentPrefab, pvtList.transform);
        _hirePackContent.actionAnimRotateFinished = HireAnimFinished;
        _hirePackContent.actionAnimShineStarted = ShineAnimStarted;
    }

    private void Start()
    {
        frameGray.SetWidth(Utils.GetUICameraWidth());
    }

    private void EventFillPacks(IUIObject container, int index)
    {
        // Called by the scroll list for each visible slot; index is valid for both parallel lists
        // because CreatePackList adds to them in step.
        CardPackView packView = container.gameObject.GetComponent<CardPackView>();
        packView.name = "CardPackView" + index;
        packView.SetData(_packList[index], _packShopList[index], _analyticsCategoryName);
        packView.actionHire = OnHire;
    }

    private void EventFreePacks(IUIObject container, int index)
    {
        CardPackView packView = container.gameObject.GetComponent<CardPackView>();
        packView.ReleaseData();
    }

    /// <summary>
    /// Resets the elite category to the default group and opens the elite tab, which triggers a
    /// full rebuild.
    /// </summary>
    public override void SetData()
    {
        _gameManager = GameManager.instance;
        _profile = _gameManager.profile;

        _packCategoryHCName = "HCGroup";

        SetTabPage(TAB_PAGE.EGANG);
    }

    private void InitTabs()
    {
        // Shows the offers tab only when at least one offer passes the same checks that
        // CreatePackList applies. If none do while offers is current, the screen falls back to the
        // elite tab. That fallback re-enters SetTabPage, and this method then runs again with a
        // page that does not loop.
        if (GetItemCountCount("OfferGroup") > 0)
        {
            Utils.CenterTabButtons(new[] { buttonTabGang, buttonTabEGang, buttonTabOffers });
        }
        else
        {
            Utils.CenterTabButtons(new[] { buttonTabGang, buttonTabEGang });
            buttonTabOffers.gameObject.SetActiveRecursively(false);

            if (_curTabPage == TAB_PAGE.OFFERS)
            {
                SetTabPage(TAB_PAGE.EGANG);
            }
        }
    }

    /// <summary>
    /// Changes which shop group the elite tab reads and rebuilds the list at once, even if another
    /// tab is current.
    /// </summary>
    public void SetPackCategoryHCName(string packCategoryHCName)
    {
        _packCategoryHCName = packCategoryHCName;
        RefreshContent(true);
    }

    private bool CheckFilter(Filter filter, string value)
    {
        // An empty filter accepts every value; otherwise value must equal one category exactly.
        if (filter.Length == 0)
        {
            return true;
        }

        foreach (FilterCategory cat in filter.filter)
        {
            if (cat.category == value)
            {
                return true;
            }
        }

        return false;
    }

    private void CreateGangsterList()
    {
        _gangsterList.Clear();

        // Keeps only gangsters passing all four filters of the current pack, so _curDataPack must
        // be set before this runs.
        List<DataGangster> items = _gameManager.database.GetItemListByType<DataGangster>();
        IEnumerable<DataGangster> filteredItems = items.Where(i => 
            this.CheckFilter(_curDataPack.filterRarity, i.rarity.ToString()) &&
            this.CheckFilter(_curDataPack.filterClass, i.typeName) &&
            this.CheckFilter(_curDataPack.filterColor, i.color.id) &&
            this.CheckFilter(_curDataPack.filterGangster, i.id));

        List<DataGangster> list = new List<DataGangster>();
        foreach (DataGangster item in filteredItems)
        {
            list.Add(item);
        }

        // Draws up to five random gangsters. After each draw, every remaining entry with the same
        // icon is removed, so no two chosen cards share an icon. With only three distinct icons,
        // only three cards result.
        int maxCount = 5;
        while (maxCount > 0 && list.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            DataGangster data = list[index];
            list.RemoveAt(index);

            _gangsterList.Add(new SelectableCard(new CardGangster(data), SelectableCard.COLOR_CARD_FOR_HIRE));
            maxCount--;

            int i = 0;
            // The index advances only when nothing was removed, so shifted entries are not
            // skipped.
            while (i < list.Count)
            {
                if (list[i].icon == data.icon)
                {
                    list.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    private void CreatePackList()
    {
        _packList.Clear();
        _packShopList.Clear();

        string categoryName = null;
        // Each tab picks its shop group name and the label later passed to CardPackView for
        // analytics.
        switch (_curTabPage)
        {
            case TAB_PAGE.GANG:
                categoryName = "SPGroup";
                _analyticsCategoryName = "REGULAR";
                break;
            case TAB_PAGE.EGANG:
                categoryName = _packCategoryHCName;
                _analyticsCategoryName = "ELITE";
                break;
            case TAB_PAGE.OFFERS:
                categoryName = "OfferGroup";
                _analyticsCategoryName = "SPECIAL";
                break;
        }

        ShopConfig shop = GameManager.instance.GetShopConfig();
        ShopConfigGroup group = shop.FindGroup(categoryName);

        // This assumes the group exists and every referenced item is a DataPack; unlike
        // GetItemCountCount, it has no null checks.
        foreach (var itemRef in group.itemRefs)
        {
            DataPack pack = _gameManager.database[itemRef.itemId] as DataPack;
            if (pack.CheckMastery() && pack.CheckChain(itemRef.item as PackShopItem))
            {
                _packList.Add(pack);
                _packShopList.Add(itemRef.item as PackShopItem);
            }
        }
    }

    /// <summary>
    /// Counts the packs that CreatePackList would show for a group, and returns 0 when the group or
    /// its item list is missing.
    /// </summary>
    private int GetItemCountCount(string categoryName)
    {
        int count = 0;

        ShopConfig shop = GameManager.instance.GetShopConfig();
        ShopConfigGroup group = shop.FindGroup(categoryName);

        if (group != null && group.itemRefs != null)
        {
            foreach (var itemRef in group.itemRefs)
            {
                if (itemRef != null)
                {
                    DataPack pack = _gameManager.database[itemRef.itemId] as DataPack;
                    if(pack.CheckMastery() && pack.CheckChain(itemRef.item as PackShopItem))
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    private void InitContentPackList()
    {
        // Rebuilds the data, releases the old slots, then creates one slot per pack and snaps to
        // the first. CalculateCurrentPage runs directly because the instant scroll may not raise a
        // snap event.
        CreatePackList();
        scrollListPacks.FreeItems();
        scrollListPacks.Init(_packList.Count);
        scrollListPacks.ScrollToItemIndexInstantly(0);
        scrollListPacks.CenterItems();
        CalculateCurrentPage(null);
    }

    private void InitContentGang()
    {
        // The gang tab shows the current-money panel and the elite tab hides it. The offers tab
        // leaves it as the previous tab set it. Only the offers tab lets the user scroll.
        pvtCurrentMoney.SetActiveRecursively(true);
        scrollListPacks.CanScroll = false;

        InitContentCommon();
    }

    private void InitContentEGang()
    {
        pvtCurrentMoney.SetActiveRecursively(false);
        scrollListPacks.CanScroll = false;

        InitContentCommon();
    }

    private void InitContentOffers()
    {
        scrollListPacks.CanScroll = true;

        InitContentCommon();
    }

    private void InitContentCommon()
    {
        InitTabs();
        pvtCommon.SetActiveRecursively(true);
        pvtList.SetActiveRecursively(true);
        // A full refresh rebuilds the pack list from the shop config; otherwise the existing slots
        // only redraw their data.
        if (_fullRefresh)
        {
            InitContentPackList();
        }
        else
        {
            scrollListPacks.RefreshListItems();
        }
        UpdateContentCommon();
    }

    private void UpdateContentCommon()
    {
        DataPack data = _curDataPack;
        if (data != null)
        {
            Money costMoney = data.cost;
            Money curMoney = _profile.money.ToMoney();
            // Shows the currency the pack is priced in: soft if it costs any soft, else hard if it
            // costs any hard, else points.
            string strMoney = costMoney.soft > 0 ? curMoney.ToIconStringSC() : costMoney.hard > 0 ? curMoney.ToIconStringHC() : curMoney.points.ToString();
            textCurMoney.Text = strMoney;

            // The tab counters are refreshed from the GameManager pack counts each time the
            // selection changes.
            buttonTabGang.SetValue(_gameManager.GetAvailablePackCount(GameManager.instance.consts.packSP));
            buttonTabEGang.SetValue(_gameManager.GetAvailablePackCount(GameManager.instance.consts.packHC));

            _hirePackContent.SetData(data);
        }
        else
        {
            // With no selected pack the list area is hidden, so no empty preview appears.
            pvtList.SetActiveRecursively(false);
        }

        // Hides the rarity curtain that ShineAnimStarted may have shown.
        curtain.SetActiveRecursively(false);
    }

    private void RefreshContent(bool fullRefresh)
    {
        _fullRefresh = fullRefresh;

        // Highlights the current tab's button and runs its content setup.
        switch (_curTabPage)
        {
            case TAB_PAGE.GANG:
                buttonTabGang.SetCurrent(true);
                InitContentGang();
                break;
            case TAB_PAGE.EGANG:
                buttonTabEGang.SetCurrent(true);
                InitContentEGang();
                break;
            case TAB_PAGE.OFFERS:
                buttonTabOffers.SetCurrent(true);
                InitContentOffers();
                break;
        }
    }

    private void SetTabPage(TAB_PAGE page)
    {
        _curTabPage = page;

        // Clears all tab highlights and hides the whole content root first. The per-tab setup then
        // turns its own panels back on.
        ActivateAllTabButtons();
        HideAllContent();
        RefreshContent(true);
    }

    private void HideAllContent()
    {
        pvtContent.SetActiveRecursively(false);
    }

    private void ActivateAllTabButtons()
    {
        buttonTabGang.SetCurrent(false);
        buttonTabEGang.SetCurrent(false);
        buttonTabOffers.SetCurrent(false);
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        ReleaseData();

        CallAction(ref actionPopupClosed);
    }

    public override void ReleaseData()
    {
        scrollListPacks.FreeItems();
    }

    private void OnHire(CardGangster card)
    {
        // Rebuilds the list before the animation so that the packs reflect the purchase. The UI
        // stays disabled until HireAnimFinished re-enables it.
        RefreshContent(true);

        WindowManager.uiEnabled = false;

        _hirePackContent.Play(card);

        // Logs the cost and id of the pack selected at hire time.
        CommonLogger.Pack(_profile, _curDataPack.cost, _curDataPack.id, card);

        Tutorial.FinishFunctionIfExist("ShowTip");
    }
    
    private void HireAnimFinished(CardGangster card)
    {
        // Runs when the hire animation ends: it restores input, opens the gangster details and
        // redraws the money and counters.
        WindowManager.uiEnabled = true;

        PopupGangsterInfoBig popup = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
        popup.SetData(card, true, false);

        UpdateContentCommon();
    }

    private void ShineAnimStarted(CardGangster card)
    {
        // The curtain and rarity text are shown only for rarities with a name; UpdateContentCommon
        // hides the curtain again.
        if (!string.IsNullOrEmpty(card.data.dataRarity.name))
        {
            curtain.SetActiveRecursively(true);
            textRarity.Text = string.Format("{0}\n{1}", card.data.GetCurRarityString(), Strings.GetString(card.data.dataRarity.name));
            textRarity.animation.Play();
        }
    }

    private void CalculateCurrentPage(IUIListObject item)
    {
        // The current page is the container whose x lies within 10 units of the scroller's left
        // auto-scroll position. Its CardPackView is mapped back to a _packList index by data
        // reference.
        for (int i = 0, count = scrollListPacks.Count; i < count; i++)
        {
            PageListItemContainer container = scrollListPacks.GetItem(i) as PageListItemContainer;
            if (Mathf.Abs(container.transform.position.x - scrollListPacks.GetAutoScrollMoverLeft()) < 10)
            {
                int index = FindIndexInList(container.GetComponent<CardPackView>());
                _curDataPack = _packList[index];
                textCurPage.Text = GetCurPageString(index, _packList.Count);
                UpdateContentCommon();
                break;
            }
        }
    }

    private string GetCurPageString(int curNumber, int maxNumber)
    {
        // Builds one marker character per pack, using the other character at the current index;
        // e.g. index 1 of 3 gives "ѲѱѲ". One pack or none gives an empty string.
        string str = string.Empty;
        if (maxNumber > 1)
        {
            for (int i = 0; i < curNumber; i++)
            {
                str += 'Ѳ';
            }
            str += 'ѱ';
            for (int i = curNumber + 1; i < maxNumber; i++)
            {
                str += 'Ѳ';
            }
        }

        return str;
    }
    /// <summary>
    /// Compares by reference to the view's data and returns -1 when no pack matches.
    /// </summary>
    private int FindIndexInList(CardPackView card)
    {
        int index = 0;
        foreach (DataPack data in _packList)
        {
            if (data == card.data)
            {
                return index;
            }
            index++;
        }
    
        return -1;
    }
}
