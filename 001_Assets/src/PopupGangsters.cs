/*
 * Runs a tabbed window for managing gangster cards, with five pages: browse all cards, arrange the
 * hand deck, train, evolve and sell. SetData caches the profile, inventory and deck, then calls
 * SetTabPage, which hides every panel and calls RefreshContent. RefreshContent routes to one
 * InitContent method per page, and these build SelectableCard lists and pass them to three
 * PageScrollList controls whose fill and free callbacks bind entries to CardGangsterView cells.
 * Selection state lives in _selectedGangster and the deck index fields, and HideAllContent clears
 * the first two, so every page switch starts with nothing picked. OnAction applies the train,
 * evolve or sell step to the profile, saves, and then redraws or runs a coroutine animation that
 * disables UI input until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Nothing is usable until SetData has run, because _gameManager, _profile and _deck stay null
/// until then. ReleaseData, Preload and OnCloseWindow are the overrides of the WindowBackground
/// lifecycle.
/// </summary>
public class PopupGangsters : WindowBackground
{
    /// <summary>
    /// Gray frame height for the sell, train and evolve pages. The all page sets 15 and the hand
    /// page sets 200.
    /// </summary>
    private const int FRAME_GRAY_HEIGHT = 78;

    /// <summary>
    /// Invoked through CallAction in OnCloseWindow, after the scroll lists have been freed.
    /// </summary>
    public Action actionPopupClosed;
    public TabButtonView buttonTabAll;
    public TabButtonView buttonTabHand;
    public TabButtonView buttonTabTrain;
    public TabButtonView buttonTabEvolve;
    public TabButtonView buttonTabSell;
    public GameObject pvtContent;
    public GameObject pvtCrewHeader;
    public GameObject pvtLeaderHeader;
    public SlicedSprite frameGray;
    public GameObject pvtFilter;
    public GameObject pvtFilterAll;
    public SwingButtonView buttonFilter;
    public SwingButtonView buttonFilterAll;
    public SpriteText textFilter;
    public SpriteText textFilterAll;
    public GameObject pvtAll;
    public TextConcat tcCardNumber;
    public SpriteText textCardLabel;
    public SpriteText textCardValue;
    public SlicedButtonView buttonAddMoreSlots;
    public SlicedButtonView buttonDeselect;
    public GameObject pvtHand;
    public SlicedButtonView buttonClearHand;
    public SlicedButtonView buttonAction;
    public SpriteText textTotalCost;
    public TextScale textSellPrice;
    public GameObject pvtSell;
    public GameObject pvtTrain;
    public SpriteText textLevel;
    public SpriteText textXP;
    public SpriteText textXPRequired;
    public SpriteText textXPGain;
    public SpriteText textSelectGangster;
    public SlicedProgressBar barXP;
    public Transform pvtCard;
    public GameObject pvtEvolve;
    public Transform pvtEvolveAnim;
    public Transform pvtCardRes;
    public SpriteText textEvolveResult;
    public AnimHelperGanstersTraining training;
    public AnimHelperNewSlots ahNewSlots;
    public SpriteText textNotification;
    public PackedSprite imageArrow;
    public GangsterShortParams gangsterShortParamsPrefab;
    /// <summary>
    /// Target card of the train or evolve page. While it is null those pages show the pick list
    /// instead. HideAllContent resets it.
    /// </summary>
    private CardGangster _selectedGangster;
    /// <summary>
    /// Grid of _gangsterAllList. Each row holds several cells through a MultiPrefabsController.
    /// </summary>
    public PageScrollList scrollListAll;
    /// <summary>
    /// One _gangsterList card per item, used by the sell, train and evolve pages.
    /// </summary>
    public PageScrollList scrollList;
    /// <summary>
    /// Shows _gangsterDeckList on the hand page.
    /// </summary>
    public PageScrollList scrollListDeck;
    /// <summary>
    /// Read by every per-page switch. It only changes through SetTabPage.
    /// </summary>
    private TAB_PAGE _curTabPage;
    /// <summary>
    /// Deck slot tapped on the hand page, or -1 when there is none. The next card picked from the
    /// all list is placed into that slot or swapped with it.
    /// </summary>
    private int _selectedGangsterDeckIndex;
    /// <summary>
    /// Slots touched by the last SelectGangsterDeck, kept so InitContentHand can choose between the
    /// swap animation and the change animation. The animation callbacks set both back to -1.
    /// </summary>
    private int _selectedGangsterDeck1Index;
    private int _selectedGangsterDeck2Index;
    private GangsterDeck _deck;
    private GameManager _gameManager;
    private PlayerProfile _profile;
    /// <summary>
    /// True makes the InitContent methods rebuild the lists and reinitialise the scroll lists.
    /// False only redraws the existing items, which keeps scroll position and selection flags.
    /// </summary>
    private bool _fullRefresh;
    public Shader shaderFontBlend;
    public Shader shaderFishEye;
    /// <summary>
    /// Durations in seconds, because the animation loops advance t by Time.deltaTime.
    /// </summary>
    private float CARD_SWAP_ANIM_DUR = 0.42f;
    private float CARD_CHANGE_ANIM_DUR = 0.42f;
    /// <summary>
    /// Backing lists for scrollListAll, scrollList and scrollListDeck. Each entry's index is its
    /// position in its list.
    /// </summary>
    private List<SelectableCard> _gangsterAllList = new List<SelectableCard>();
    private List<SelectableCard> _gangsterList = new List<SelectableCard>();
    private List<SelectableCard> _gangsterDeckList = new List<SelectableCard>();
    /// <summary>
    /// One filter shared by every list. It sets the sort order and the info type each card view
    /// shows.
    /// </summary>
    private GangFilter _filter = new GangFilter();

    /// <summary>
    /// Binds each tab button to SetTabPage with a fixed page and hooks the fill and free callbacks
    /// of all three scroll lists. The two wide lists take their viewable width from the UI camera.
    /// When training finishes, RefreshContent runs so the page is rebuilt from the updated profile.
    /// </summary>
    private void Awake()
    {
        buttonTabAll.SetAction(new Action<TAB_PAGE>(SetTabPage), TAB_PAGE.ALL);
        buttonTabHand.SetAction(new Action<TAB_PAGE>(SetTabPage), TAB_PAGE.HAND);
        buttonTabTrain.SetAction(new Action<TAB_PAGE>(SetTabPage), TAB_PAGE.TRAIN);
        buttonTabEvolve.SetAction(new Action<TAB_PAGE>(SetTabPage), TAB_PAGE.EVOLVE);
        buttonTabSell.SetAction(new Action<TAB_PAGE>(SetTabPage), TAB_PAGE.SELL);
        buttonFilter.SetAction(OnFilterChange);
        buttonFilterAll.SetAction(OnFilterAllChange);
        buttonAction.SetAction(OnAction);
        buttonDeselect.SetAction(OnDeselect);
        buttonClearHand.SetAction(OnClearDeck);
        buttonAddMoreSlots.SetAction(OnShowMoreSlotPopup);
        scrollListAll.viewableArea.x = Utils.GetUICameraWidth();
        scrollListAll.EventFillData = EventFillGangstersAll;
        scrollListAll.EventFreeData = EventFreeGangstersAll;
        scrollList.viewableArea.x = Utils.GetUICameraWidth();
        scrollList.EventFillData = EventFillGangsters;
        scrollList.EventFreeData = EventFreeGangsters;
        scrollListDeck.EventFillData = EventFillDeck;
        scrollListDeck.EventFreeData = EventFreeDeck;
        textCardLabel.Text = Strings.GetString("IDS_TEXTS_GANG_NUMBER_OF_CARDS");
        training.actionTrainingFinished = RefreshContent;
    }

    /// <summary>
    /// Applies the fish-eye shader to the prompt text, stretches the gray frame to the full screen
    /// width, and tells the tutorial the lists exist.
    /// </summary>
    private void Start()
    {
        textSelectGangster.renderer.material.shader = shaderFishEye;
        frameGray.SetWidth(Utils.GetFullscreenWidth());
        Tutorial.FinishFunctionIfExist("WaitCreateGangLists");
    }

    /// <summary>
    /// Entry point, and it must run before anything else. It resets the swap indices and the
    /// filter, and FixCostOverflow may empty crew slots when the deck is over its cost limit. When
    /// the inventory holds more cards than it has slots, the requested page is replaced with ALL. A
    /// popup then offers three ways out: buy slots, go to training, or go to selling.
    /// </summary>
    public void SetData(TAB_PAGE page)
    {
        _gameManager = GameManager.instance;
        _profile = _gameManager.profile;
        _deck = _profile.gangsterDeck;
        // Slot 4 of the deck is emptied every time the window opens. CreateGangsterDeckList lists
        // at most four entries.
        _deck[4] = null;
        _selectedGangsterDeck1Index = -1;
        _selectedGangsterDeck2Index = -1;
        FixCostOverflow();
        Utils.CenterTabButtons(new TabButtonView[] { buttonTabHand, buttonTabTrain, buttonTabEvolve, buttonTabSell, buttonTabAll });
        // The filter goes back to index 0 on each open, and both filter labels show the same name.
        _filter.SetFilter(0);
        textFilter.Text = _filter.GetCurFilterName();
        textFilterAll.Text = _filter.GetCurFilterName();
        buttonAddMoreSlots.SetContentText(Strings.GetStringFormat("IDS_TEXTS_GANG_ADD_MORE_SLOTS_SHOW_POPUP_BTN", new object[] { GameManager.instance.consts.gangSlotAdd }));
        if (_profile.CheckGangOverflow())
        {
            page = TAB_PAGE.ALL;
            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_TITLE"), Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_MSG"),
                Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN1"), OnShowMoreSlotPopup,
                Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN2"), () => SetTabPage(TAB_PAGE.TRAIN),
                Strings.GetString("IDS_TEXTS_NEED_MORE_SLOTS_BTN3"), () => SetTabPage(TAB_PAGE.SELL), 0);
            // The close button gets no callback, so dismissing the popup leaves the player on the
            // ALL page.
            popup.InitCloseButton(null);
        }
        // Runs after the popup is created, so the page under the popup is already built.
        SetTabPage(page);
    }

    /// <summary>
    /// Rebuilds _gangsterList for the secondary list. Train lists every inventory card except the
    /// target and evolve materials, then UpdateTrainGangsterList greys it. Evolve lists one entry
    /// per non-null requirement of the target. Sell lists the whole inventory, greying cards in the
    /// deck or marked FAV. Other pages leave the list empty. The list is sorted by the current
    /// filter before it is indexed, so each index is the sorted position.
    /// </summary>
    private void CreateGangsterList()
    {
        _gangsterList.Clear();
        switch (_curTabPage)
        {
            case TAB_PAGE.TRAIN:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    if (gangster != _selectedGangster && !gangster.data.isEvoMaterial)
                    {
                        _gangsterList.Add(new SelectableCard(gangster));
                    }
                }
                UpdateTrainGangsterList();
                break;
            case TAB_PAGE.EVOLVE:
                // One enumerator serves every requirement. It is reset only when the requirement
                // differs from the one before it, so adjacent equal requirements continue the same
                // scan and match different copies. For example, with requirements [A, A, B] and
                // copies A1 and A2, the first A stops on A1, the second A resumes and finds A2,
                // and B restarts from the beginning.
                IEnumerator<CardGangster> enumerator = _profile.gangstersInventory.GetEnumerator();
                DataGangster lastData = null;
                foreach (DataGangster required in _selectedGangster.data.evolveRequires)
                {
                    if (required != null)
                    {
                        if (required != lastData)
                        {
                            enumerator.Reset();
                            lastData = required;
                        }
                        CardGangster lockedCard = null;
                        // A null result means the scan ran out without finding a free copy.
                        // lockedCard then holds the last copy it passed over because it was in the
                        // deck or marked FAV.
                        CardGangster material = CheckEvolveMaterial(required, enumerator, out lockedCard);
                        if (material == null)
                        {
                            // A locked copy is shown greyed, and carries the in-use label when the
                            // lock is the deck.
                            if (lockedCard != null)
                            {
                                if (_deck.FindGangsterIndex(lockedCard) > -1)
                                {
                                    _gangsterList.Add(new SelectableCard(lockedCard, SelectableCard.COLOR_CARD_INACTIVE, Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE")));
                                }
                                else
                                {
                                    _gangsterList.Add(new SelectableCard(lockedCard, SelectableCard.COLOR_CARD_INACTIVE, string.Empty));
                                }
                            }
                            else
                            {
                                // No copy exists at all, so a placeholder card is built from the
                                // required data and shown greyed, which lets the player see what
                                // is missing.
                                material = new CardGangster();
                                material.Init(required, required.id);
                                _gangsterList.Add(new SelectableCard(material, SelectableCard.COLOR_CARD_INACTIVE));
                            }
                        }
                        else
                        {
                            _gangsterList.Add(new SelectableCard(material));
                        }
                    }
                }
                break;
            case TAB_PAGE.SELL:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    if (_deck.FindGangsterIndex(gangster) > -1)
                    {
                        _gangsterList.Add(new SelectableCard(gangster, SelectableCard.COLOR_CARD_INACTIVE, Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE")));
                    }
                    else if (gangster.attribute == CardGangster.ATTRIBUTE.FAV)
                    {
                        _gangsterList.Add(new SelectableCard(gangster, SelectableCard.COLOR_CARD_INACTIVE, string.Empty));
                    }
                    else
                    {
                        _gangsterList.Add(new SelectableCard(gangster));
                    }
                }
                break;
        }
        // Sorting comes before IndexSelectableList, so each index matches the order on screen.
        _filter.Sort(_gangsterList);
        IndexSelectableList(_gangsterList);
    }

    /// <summary>
    /// Returns true only if every non-null requirement finds a free copy, matched with the same
    /// shared-enumerator scheme CreateGangsterList uses. A gangster with no requirements passes.
    /// Used only to tint entries on the evolve pick list.
    /// </summary>
    private bool CheckEvolveMaterials(CardGangster gangster)
    {
        DataGangster lastData = null;
        IEnumerator<CardGangster> enumerator = _profile.gangstersInventory.GetEnumerator();
        foreach (DataGangster required in gangster.data.evolveRequires)
        {
            if (required != null)
            {
                CardGangster lockedCard = null;
                if (required != lastData)
                {
                    enumerator.Reset();
                    lastData = required;
                }
                if (CheckEvolveMaterial(required, enumerator, out lockedCard) == null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Advances the caller's enumerator from wherever it stands. It stops on the first card with
    /// the same data id that is neither in the deck nor marked FAV, and returns that card. The
    /// enumerator is left on that card, so the next call continues past it. Each locked match it
    /// passes is written to cardLocked, so the last one wins. When the enumerator is exhausted it
    /// returns null, and cardLocked may still be set.
    /// </summary>
    private CardGangster CheckEvolveMaterial(DataGangster data, IEnumerator<CardGangster> en, out CardGangster cardLocked)
    {
        CardGangster found = null;
        cardLocked = null;
        while (en.MoveNext())
        {
            CardGangster current = en.Current;
            if (current.data.id == data.id)
            {
                if (_deck.FindGangsterIndex(current) > -1 || current.attribute == CardGangster.ATTRIBUTE.FAV)
                {
                    cardLocked = current;
                }
                else
                {
                    found = current;
                    break;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Returns the first inventory card with the given data id whose card id does not appear in the
    /// list, or null when every matching card is already listed.
    /// </summary>
    private CardGangster GetFirstItem(string id, List<SelectableCard> list)
    {
        foreach (CardGangster gangster in _profile.gangstersInventory)
        {
            if (gangster.data.id == id)
            {
                bool inList = false;
                foreach (SelectableCard item in list)
                {
                    if (item.card.id == gangster.id)
                    {
                        inList = true;
                        break;
                    }
                }
                if (!inList)
                {
                    return gangster;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the main grid for the current tab. Evolve materials are left out on the evolve,
    /// train and hand pages, and the default branch (ALL and SELL) lists everything. Evolve tints
    /// cards that can never evolve as inactive and cards missing materials as self-active. Train
    /// tints max-level cards as inactive. Cards in the deck get the in-use label.
    /// </summary>
    private void CreateGangsterAllList()
    {
        _gangsterAllList.Clear();
        switch (_curTabPage)
        {
            case TAB_PAGE.EVOLVE:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    if (!gangster.data.isEvoMaterial)
                    {
                        SelectableCard card = null;
                        if (gangster.CantEvolveNever())
                        {
                            card = new SelectableCard(gangster, SelectableCard.COLOR_CARD_INACTIVE);
                        }
                        else if (!CheckEvolveMaterials(gangster))
                        {
                            card = new SelectableCard(gangster, SelectableCard.COLOR_CARD_SELF_ACTIVE);
                        }
                        else
                        {
                            card = new SelectableCard(gangster);
                        }
                        if (_deck.FindGangsterIndex(gangster) > -1)
                        {
                            card.addInfo = Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE");
                        }
                        _gangsterAllList.Add(card);
                    }
                }
                break;
            case TAB_PAGE.TRAIN:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    if (!gangster.data.isEvoMaterial)
                    {
                        SelectableCard card = null;
                        if (gangster.HasLevelMax())
                        {
                            card = new SelectableCard(gangster, SelectableCard.COLOR_CARD_INACTIVE);
                        }
                        else
                        {
                            card = new SelectableCard(gangster);
                        }
                        if (_deck.FindGangsterIndex(gangster) > -1)
                        {
                            card.addInfo = Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE");
                        }
                        _gangsterAllList.Add(card);
                    }
                }
                break;
            case TAB_PAGE.HAND:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    if (!gangster.data.isEvoMaterial)
                    {
                        SelectableCard card = new SelectableCard(gangster);
                        if (_deck.FindGangsterIndex(gangster) > -1)
                        {
                            card.addInfo = Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE");
                        }
                        _gangsterAllList.Add(card);
                    }
                }
                break;
            default:
                foreach (CardGangster gangster in _profile.gangstersInventory)
                {
                    SelectableCard card = new SelectableCard(gangster);
                    if (_deck.FindGangsterIndex(gangster) > -1)
                    {
                        card.addInfo = Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE");
                    }
                    _gangsterAllList.Add(card);
                }
                break;
        }
        // Pads with null cards up to the slot limit so free slots show as empty cells. For
        // example, a limit of 30 with 25 listed adds 5. An overflowing inventory gets no padding.
        // Where the empties land after sorting depends on how the filter orders null cards.
        while (_gangsterAllList.Count < _profile.gangstersInventory.limit)
        {
            _gangsterAllList.Add(new SelectableCard((Card)null));
        }
        _filter.Sort(_gangsterAllList);
        IndexSelectableList(_gangsterAllList);
    }

    /// <summary>
    /// Copies at most the first four entries the deck enumerates, and clears any chosen slot.
    /// </summary>
    private void CreateGangsterDeckList()
    {
        _selectedGangsterDeckIndex = -1;
        _gangsterDeckList.Clear();
        foreach (CardGangster gangster in _profile.gangsterDeck)
        {
            if (_gangsterDeckList.Count < 4)
            {
                _gangsterDeckList.Add(new SelectableCard(gangster));
            }
        }
        IndexSelectableList(_gangsterDeckList);
    }

    /// <summary>
    /// Each card's index is set to its list position. Deck selection and FindCardInList rely on it.
    /// </summary>
    private void IndexSelectableList(List<SelectableCard> list)
    {
        int index = 0;
        foreach (SelectableCard card in list)
        {
            card.index = index++;
        }
    }

    /// <summary>
    /// The row count is half the card count rounded up, which matches EventFillGangstersAll only
    /// when rows have two cells. For example, 25 cards give 13 rows.
    /// </summary>
    private void InitScrollListAllGangsters()
    {
        scrollListAll.FreeItems();
        scrollListAll.Init((1 + _gangsterAllList.Count) / 2);
        scrollListAll.ScrollToItemIndexInstantly(0);
    }

    private void InitScrollListGangsters()
    {
        scrollList.FreeItems();
        scrollList.Init(_gangsterList.Count);
        scrollList.ScrollToItemIndexInstantly(0);
    }

    /// <summary>
    /// After centring, the second and third deck items are nudged right by 8 and 4 units.
    /// </summary>
    private void InitScrollListDeck()
    {
        scrollListDeck.FreeItems();
        scrollListDeck.Init(_gangsterDeckList.Count);
        scrollListDeck.ScrollToItemIndexInstantly(0);
        scrollListDeck.CenterItems();
        scrollListDeck.GetItem(1).transform.Translate(8f, 0f, 0f);
        scrollListDeck.GetItem(2).transform.Translate(4f, 0f, 0f);
    }

    /// <summary>
    /// Fills one row. Cell c of row r shows card r * cellCount + c, so with two cells, row 3 shows
    /// cards 6 and 7. Cells past the end get prefab -1 (CELL_TYPE.EMPTY). Null padding cards still
    /// use the gangster prefab (0) and show as empty slots. Entries holding another Card type leave
    /// their cell as it was.
    /// </summary>
    private void EventFillGangstersAll(IUIObject container, int index)
    {
        MultiPrefabsController controller = container.gameObject.GetComponent<MultiPrefabsController>();
        for (int cell = 0; cell < controller.cellCount; cell++)
        {
            int cardIndex = index * controller.cellCount + cell;
            if (cardIndex < _gangsterAllList.Count)
            {
                if (_gangsterAllList[cardIndex].card == null || _gangsterAllList[cardIndex].card.GetType() == typeof(CardGangster))
                {
                    controller.Setup(cell, 0);
                    CardGangsterView view = controller.GetCell<CardGangsterView>(cell);
                    view.name = "CardGangsterView" + cardIndex;
                    view.SetData(_gangsterAllList[cardIndex], _filter.GetCurFilterInfoType());
                    view.actionSelect = OnSelectGangsterAll;
                    view.actionRefreshFav = RefreshContentNotFull;
                }
            }
            else
            {
                controller.Setup(cell, -1);
            }
        }
    }

    /// <summary>
    /// Releases every cell of the row. The null check covers cells with no gangster view.
    /// </summary>
    private void EventFreeGangstersAll(IUIObject container, int index)
    {
        MultiPrefabsController controller = container.gameObject.GetComponent<MultiPrefabsController>();
        for (int cell = 0; cell < controller.cellCount; cell++)
        {
            CardGangsterView view = controller.GetCell<CardGangsterView>(cell);
            if (view != null)
            {
                view.ReleaseData();
            }
        }
    }

    /// <summary>
    /// One card per item, so the item index indexes _gangsterList directly.
    /// </summary>
    private void EventFillGangsters(IUIObject container, int index)
    {
        CardGangsterView view = container.gameObject.GetComponent<CardGangsterView>();
        view.name = "CardGangsterView" + index;
        view.SetData(_gangsterList[index], _filter.GetCurFilterInfoType());
        view.actionSelect = OnSelectGangster;
        view.actionRefreshFav = RefreshContentNotFull;
    }

    private void EventFreeGangsters(IUIObject container, int index)
    {
        CardGangsterView view = container.gameObject.GetComponent<CardGangsterView>();
        view.ReleaseData();
    }

    /// <summary>
    /// Deck items route taps to OnSelectGangsterDeck, which picks the slot for the next placement.
    /// </summary>
    private void EventFillDeck(IUIObject container, int index)
    {
        CardGangsterView view = container.gameObject.GetComponent<CardGangsterView>();
        view.name = "CardGangsterView" + index;
        view.SetData(_gangsterDeckList[index], _filter.GetCurFilterInfoType());
        view.actionSelect = OnSelectGangsterDeck;
        view.actionRefreshFav = RefreshContentNotFull;
    }

    private void EventFreeDeck(IUIObject container, int index)
    {
        CardGangsterView view = container.gameObject.GetComponent<CardGangsterView>();
        view.ReleaseData();
    }

    /// <summary>
    /// Frees the items of all three lists. OnCloseWindow calls it after the base close.
    /// </summary>
    public override void ReleaseData()
    {
        scrollListAll.FreeItems();
        scrollList.FreeItems();
        scrollListDeck.FreeItems();
    }

    public override void Preload()
    {
    }

    /// <summary>
    /// These three searches compare card references in their list and return the position, or -1
    /// when the card is not found.
    /// </summary>
    private int FindGangster(CardGangster cardGangster)
    {
        int index = 0;
        foreach (SelectableCard card in _gangsterList)
        {
            if (cardGangster == card.card as CardGangster)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    private int FindGangsterInAllList(CardGangster cardGangster)
    {
        int index = 0;
        foreach (SelectableCard card in _gangsterAllList)
        {
            if (cardGangster == card.card as CardGangster)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    private int FindGangsterInDeck(CardGangster cardGangster)
    {
        int index = 0;
        foreach (SelectableCard card in _gangsterDeckList)
        {
            if (cardGangster == card.card as CardGangster)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Turns a list index into a visible item index by subtracting the list's current scroll index.
    /// For example, with current index 2, entry 3 is item 1. Returns null when that item does not
    /// exist or has no CardGangsterView.
    /// </summary>
    private CardGangsterView FindCardInList(int index, PageScrollList scrollList)
    {
        index -= scrollList.GetCurrentIndex();
        IUIListObject item = scrollList.GetItem(index);
        if (item != null)
        {
            CardGangsterView view = (item as PageListItemContainer).GetComponent<CardGangsterView>();
            if (view != null)
            {
                return view;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs on the hand page after a slot has been chosen. A card already in the deck is exchanged
    /// with the chosen slot through ExchangeItems. Any other card is written into the slot only if
    /// TestDeckCostLimit passes. Afterwards deck1 holds the target slot, or -1 when rejected, and
    /// deck2 holds the card's former slot, or -1 when it came from outside the deck. For example,
    /// choosing slot 0 and then tapping the card in slot 2 gives 0 and 2, which plays the swap
    /// animation.
    /// </summary>
    private void SelectGangsterDeck(CardGangsterView selectedCard)
    {
        int deckIndex = _deck.FindGangsterIndex(selectedCard.card);
        if (deckIndex != -1)
        {
            bool exchanged = _deck.ExchangeItems(_selectedGangsterDeckIndex, deckIndex);
            if (!exchanged)
            {
                _selectedGangsterDeckIndex = -1;
            }
            _gameManager.Save();
        }
        else if (TestDeckCostLimit(selectedCard.card, _selectedGangsterDeckIndex))
        {
            _deck[_selectedGangsterDeckIndex] = selectedCard.card;
            _gameManager.profile.UpdateNewGangsterCount();
            _gameManager.Save();
        }
        else
        {
            _selectedGangsterDeckIndex = -1;
        }
        _selectedGangsterDeck1Index = _selectedGangsterDeckIndex;
        _selectedGangsterDeck2Index = deckIndex;
        _selectedGangsterDeckIndex = -1;
    }

    /// <summary>
    /// New cost is the current deck cost plus the incoming card minus the card it replaces. For
    /// example, a deck of 40 with an incoming 12 replacing an 8 gives 44, which passes under a
    /// limit of 45. Over the limit, a warning popup naming the limit appears and false is returned.
    /// </summary>
    private bool TestDeckCostLimit(CardGangster selectedCard, int selectedDeckIndex)
    {
        int cost = _deck.GetDeckCost() + selectedCard.data.cost;
        if (selectedDeckIndex != -1)
        {
            CardGangster replaced = _deck[selectedDeckIndex] as CardGangster;
            if (replaced != null)
            {
                cost -= replaced.data.cost;
            }
        }
        if (cost <= _profile.deckCost)
        {
            return true;
        }
        string title = Strings.GetString("IDS_TEXTS_WARNING");
        string message = Strings.GetStringFormat("IDS_TEXTS_COST_LIMIT_DESCRIPTION", new object[] { _profile.deckCost });
        string button = Strings.GetString("IDS_TEXTS_BTN_OK");
        WindowManager.instance.ShowSimplePopup().Init(title, message, button, (Action)null);
        return false;
    }

    /// <summary>
    /// On sell, a tap toggles the selection and recomputes the total. On train, a tap toggles only
    /// while fewer than trainCardCountMax are selected, or when it deselects. For example, with a
    /// max of 5 and 5 selected, tapping an unselected card shows the limit popup, while tapping a
    /// selected one frees a place. Taps on the evolve page change nothing.
    /// </summary>
    private void SelectGangster(CardGangsterView selectedCard)
    {
        switch (_curTabPage)
        {
            case TAB_PAGE.SELL:
                if (selectedCard.scard != null)
                {
                    selectedCard.scard.selected = !selectedCard.scard.selected;
                    selectedCard.UpdateData();
                }
                UpdataDataSell();
                break;
            case TAB_PAGE.TRAIN:
                if (selectedCard.scard != null)
                {
                    if (GetSelectedGangsterCount() < _gameManager.consts.trainCardCountMax || selectedCard.scard.selected)
                    {
                        selectedCard.scard.selected = !selectedCard.scard.selected;
                        selectedCard.UpdateData();
                        UpdateDataTrain();
                        UpdateTrainGangsterList();
                        scrollList.RefreshListItems();
                    }
                    else
                    {
                        WindowManager.instance.ShowSimplePopup().Init(string.Empty,
                            Strings.GetStringFormat("IDS_TEXTS_TRAINING_TRAIN_CARD_LIMIT_REACHED_MSG", new object[] { _gameManager.consts.trainCardCountMax }),
                            Strings.GetString("IDS_TEXTS_BTN_OK"), (Action)null);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// On sell, evolve and train, FAV cards cannot be selected, and on any page cards in the deck
    /// cannot be selected. A view with no card stays selectable and goes to SelectGangster.
    /// </summary>
    private void OnSelectGangster(CardGangsterView selectedCard)
    {
        bool selectable = true;
        if (selectedCard.card != null)
        {
            if (_curTabPage == TAB_PAGE.SELL || _curTabPage == TAB_PAGE.EVOLVE || _curTabPage == TAB_PAGE.TRAIN)
            {
                selectable = selectedCard.card.attribute != CardGangster.ATTRIBUTE.FAV;
            }
            selectable &= _deck.FindGangsterIndex(selectedCard.card) == -1;
        }
        if (selectable)
        {
            SelectGangster(selectedCard);
        }
    }

    /// <summary>
    /// HideAllContent resets the slot index, so the slot is stored after it and before the pick
    /// list is shown.
    /// </summary>
    private void OnSelectGangsterDeck(CardGangsterView selectedCard)
    {
        HideAllContent();
        _selectedGangsterDeckIndex = selectedCard.scard.index;
        InitContentSelectGangster();
    }

    /// <summary>
    /// Taps on empty padding slots are ignored. On the hand page the card is placed or swapped, and
    /// then the hand view is rebuilt so the animation can play. On train and evolve, cards at max
    /// level or that can never evolve are ignored. On ALL, the tap acts as a hold on the card.
    /// </summary>
    private void OnSelectGangsterAll(CardGangsterView selectedCard)
    {
        if (selectedCard.scard.card != null)
        {
            switch (_curTabPage)
            {
                case TAB_PAGE.HAND:
                    SelectGangsterDeck(selectedCard);
                    HideAllContent();
                    InitContentHand();
                    break;
                case TAB_PAGE.TRAIN:
                    if (!selectedCard.card.HasLevelMax())
                    {
                        HideAllContent();
                        _selectedGangster = selectedCard.card;
                        InitContentTrain();
                    }
                    break;
                case TAB_PAGE.EVOLVE:
                    if (!selectedCard.card.CantEvolveNever())
                    {
                        HideAllContent();
                        _selectedGangster = selectedCard.card;
                        InitContentEvolve();
                    }
                    break;
                case TAB_PAGE.ALL:
                    selectedCard.InvokeHold();
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the deck list and the secondary list and redraws the visible items, leaving no slot
    /// chosen.
    /// </summary>
    private void ReinitilizeHandLists()
    {
        CreateGangsterDeckList();
        InitScrollListDeck();
        CreateGangsterList();
        scrollList.RefreshListItems();
        _selectedGangsterDeckIndex = -1;
    }

    /// <summary>
    /// Marks every tab as not current. RefreshContent then marks the active one.
    /// </summary>
    private void ActivateAllTabButtons()
    {
        buttonTabAll.SetCurrent(false);
        buttonTabHand.SetCurrent(false);
        buttonTabTrain.SetCurrent(false);
        buttonTabEvolve.SetCurrent(false);
        buttonTabSell.SetCurrent(false);
    }

    /// <summary>
    /// A press on the left side steps the filter back and any other press steps it forward. Both
    /// labels are updated so the two filter displays match, and a full refresh re-sorts the lists.
    /// </summary>
    private void OnFilterChange()
    {
        _filter.ChangeFilter(buttonFilter.ptrOnLeft ? -1 : 1);
        textFilter.Text = _filter.GetCurFilterName();
        textFilterAll.Text = _filter.GetCurFilterName();
        RefreshContent();
    }

    private void OnFilterAllChange()
    {
        _filter.ChangeFilter(buttonFilterAll.ptrOnLeft ? -1 : 1);
        textFilter.Text = _filter.GetCurFilterName();
        textFilterAll.Text = _filter.GetCurFilterName();
        RefreshContent();
    }

    private void ShowCashWarninigDialog(Money moneyRequired, int level)
    {
        PopupNotEnoughCash popup = WindowManager.instance.ShowWindow<PopupNotEnoughCash>("PopupNotEnoughCash");
        popup.SetData(moneyRequired, level);
    }

    private void ShowLevelWarninigDialog()
    {
        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init(Strings.GetString("IDS_TEXTS_GANG_EVOLVE_DONT_HAVE_LEVEL_TITLE"), Strings.GetString("IDS_TEXTS_GANG_EVOLVE_DONT_HAVE_LEVEL_MSG"), Strings.GetString("IDS_TEXTS_BTN_OK"), (Action)null);
    }

    /// <summary>
    /// One button serves three pages. Train cost is trainPrice × level × number of selected cards,
    /// so a price of 100 at level 3 with 4 cards costs 1200. When the money is there, the selected
    /// cards are consumed, money is spent, XP is added, a skill-up may roll, the training animation
    /// starts, and the game saves. Evolve first needs the target at levelMax and enough money. Sell
    /// only asks for confirmation.
    /// </summary>
    private void OnAction()
    {
        switch (_curTabPage)
        {
            case TAB_PAGE.TRAIN:
                Money trainCost = _selectedGangster.data.trainPrice * (float)_selectedGangster.level * (float)GetSelectedGangsterCount();
                if (!GameManager.instance.profile.IsMoneyEnough(trainCost))
                {
                    ShowCashWarninigDialog(trainCost, _selectedGangster.level);
                }
                else
                {
                    int xpAdd;
                    int bonusXp = GetTrainXp(out xpAdd);
                    int leaderboardPoints = 0;
                    if (_gameManager.pveEvent.IsEventActive("weekly_gang_xp_gained"))
                    {
                        // Points are the gained XP times lbpTrainModifier, rounded, and they are
                        // added to the weekly score only while the event is active.
                        leaderboardPoints = Mathf.RoundToInt(xpAdd * _gameManager.consts.lbpTrainModifier);
                        GameSpyObject.Instance.LBProfile.SetNewScore("weekly_gang_xp_gained", leaderboardPoints, LeaderboardProfile.NewScoreAction.ADD);
                    }
                    float skillUpChance = 0f;
                    string usedIds = string.Empty;
                    // Materials that share the target's active ability add their
                    // skillLevelUpgradeChance, so two matching materials at 10 each give 20.
                    foreach (SelectableCard card in _gangsterList)
                    {
                        if (card.selected)
                        {
                            CardGangster gangster = card.card as CardGangster;
                            if (gangster.data.abilityActive != null && gangster.data.abilityActive == _selectedGangster.data.abilityActive)
                            {
                                skillUpChance += gangster.data.skillLevelUpgradeChance;
                            }
                            usedIds = usedIds + card.card.data.id + ",";
                            _profile.RemoveGangster(card.card as CardGangster);
                        }
                    }
                    _profile.SpendMoney(trainCost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "TRAIN");
                    // The copy from before the XP is added lets the animation start from the old
                    // state and lets the level comparison below detect a level-up.
                    CardGangster before = _selectedGangster.Clone();
                    _selectedGangster.AddXP(xpAdd);
                    // Raises the ability level by one only if the random percent falls at or under
                    // the summed chance and the ability is below abilityLevelMax.
                    if (Utils.GetRandomPercent() <= skillUpChance && _selectedGangster.abilityLevel < _selectedGangster.data.abilityLevelMax)
                    {
                        textNotification.gameObject.SetActiveRecursively(true);
                        textNotification.animation.Play();
                        _selectedGangster.AddAbilityLevel(1);
                    }
                    if (before.level < _selectedGangster.level)
                    {
                        GameAnalytics.CharacterLeveled(_selectedGangster, usedIds, GameManager.instance.profile.level, xpAdd, bonusXp);
                    }
                    // The animation gets the target's view under pvtCard. Its finish handler, set
                    // in Awake, rebuilds the page.
                    training.StartTrain(_selectedGangster, before, xpAdd, pvtCard.GetChild(0).GetComponent<CardGangsterView>(), leaderboardPoints);
                    GameAnalytics.MoneySpend(trainCost, GameManager.instance.profile.level, _selectedGangster.data.id);
                    GameAnalytics.CharacterTrained(_selectedGangster, GameManager.instance.profile.level, usedIds);
                    GameAnalytics.SCConsumablePurchased(_selectedGangster, "TRAIN", GameManager.instance.profile.level, trainCost.soft);
                    CommonLogger.Train(GameManager.instance.profile, trainCost, _selectedGangster, _gangsterList);
                    GameManager.instance.PlayhavenOnTainCard();
                    GameManager.instance.Save();
                }
                // Runs whether or not the player could afford the training.
                Tutorial.FinishFunctionIfExist("ShowTip");
                break;
            case TAB_PAGE.EVOLVE:
                if (_selectedGangster.level < _selectedGangster.data.levelMax)
                {
                    ShowLevelWarninigDialog();
                }
                else if (!GameManager.instance.profile.IsMoneyEnough(_selectedGangster.data.evolvePrice))
                {
                    ShowCashWarninigDialog(_selectedGangster.data.evolvePrice, _selectedGangster.level);
                }
                else
                {
                    string usedIds = string.Empty;
                    // Consumes every entry in the list, not only selected ones. InitContentEvolve
                    // enables the button only when each entry is a free copy.
                    foreach (SelectableCard card in _gangsterList)
                    {
                        usedIds = usedIds + card.card.data.id + ",";
                        _profile.RemoveGangster(card.card as CardGangster);
                    }
                    // The slot is read before the target leaves the profile, so the evolved card
                    // can take that slot.
                    int deckIndex = _deck.FindGangsterIndex(_selectedGangster);
                    _profile.SpendMoney(_selectedGangster.data.evolvePrice, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "EVOLVE");
                    GameAnalytics.MoneySpend(_selectedGangster.data.evolvePrice, GameManager.instance.profile.level, _selectedGangster.data.id);
                    GameAnalytics.CharacterEvolved(_selectedGangster, GameManager.instance.profile.level, usedIds);
                    GameAnalytics.SCConsumablePurchased(_selectedGangster, "EVOLVE", GameManager.instance.profile.level, _selectedGangster.data.evolvePrice.soft);
                    CommonLogger.Evolve(GameManager.instance.profile, _selectedGangster.data.evolvePrice, _selectedGangster, _gangsterList);
                    // The result is added to the inventory before the target is removed.
                    CardGangster evolved = _profile.gangstersInventory.AddItem(_selectedGangster.data.evolveResult);
                    GameManager.instance.PlayhavenOnEvolveCard();
                    _profile.RemoveGangster(_selectedGangster);
                    if (deckIndex >= 0)
                    {
                        _deck.SetItem(evolved, deckIndex);
                    }
                    // The evolved card may push the deck over its cost limit, so the cost is
                    // checked again before saving.
                    FixCostOverflow();
                    GameManager.instance.Save();
                    PlayEvolveAnimation(_selectedGangster, evolved);
                }
                break;
            case TAB_PAGE.SELL:
                WindowManager.instance.ShowSimplePopup().Init(null, Strings.GetString("IDS_TEXTS_GANGSTER_SELL_MESSAGE"),
                    Strings.GetString("IDS_TEXTS_BTN_YES"), SellGangsters,
                    Strings.GetString("IDS_TEXTS_BTN_NO"), (Action)null, 2);
                break;
        }
    }

    /// <summary>
    /// Reached at the end of the evolve animation. It switches to the ALL page and shows the result
    /// in the large info popup.
    /// </summary>
    private void EvolveComplete(CardGangster cardRes)
    {
        SetTabPage(TAB_PAGE.ALL);
        PopupGangsterInfoBig popup = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
        popup.SetData(cardRes, true, true);
        AudioManager.Play("SoundEvolve");
    }

    /// <summary>
    /// Removes every selected card, sums their sellCost, and credits the total in one payment.
    /// CommonLogger.Sell receives the running total, so cards worth 50 and 70 are logged with 50
    /// and then 120, and 120 is credited.
    /// </summary>
    private void SellGangsters()
    {
        Money total = new Money();
        int playerLevel = GameManager.instance.profile.level;
        foreach (SelectableCard card in _gangsterList)
        {
            if (card.selected)
            {
                CardGangster gangster = card.card as CardGangster;
                _profile.RemoveGangster(gangster);
                total += gangster.sellCost;
                GameAnalytics.CharacterSold(gangster, playerLevel);
                CommonLogger.Sell(GameManager.instance.profile, total, gangster);
            }
        }
        AudioManager.Play("SoundCardSell");
        _profile.AddMoney(total, GWalletTransaction.CREDIT_IN_GAME_AWARD, "Sell gangsters");
        GameAnalytics.MoneyEarned("Sell_gangsters", total, GameManager.instance.profile.level, GameManager.instance.profile.money.ToMoney());
        RefreshContent();
        GameManager.instance.Save();
    }

    /// <summary>
    /// Clears every flag and redraws without rebuilding, which keeps the scroll position.
    /// </summary>
    private void OnDeselect()
    {
        foreach (SelectableCard card in _gangsterList)
        {
            if (card.selected)
            {
                card.selected = false;
            }
        }
        RefreshContent(false);
    }

    /// <summary>
    /// Drops any target or chosen slot and rebuilds the current page in its unselected state.
    /// </summary>
    private void OnButtonCancel()
    {
        HideAllContent();
        RefreshContent();
    }

    /// <summary>
    /// Empties the crew slots through the deck, saves, and redraws the hand page.
    /// </summary>
    private void OnClearDeck()
    {
        _deck.RemoveCrewItems();
        _gameManager.Save();
        RefreshContent(false);
    }

    /// <summary>
    /// These parameterless forms fit Action callbacks: a full rebuild after training, and a redraw
    /// only after a favourite toggle.
    /// </summary>
    private void RefreshContent()
    {
        RefreshContent(true);
    }

    private void RefreshContentNotFull()
    {
        RefreshContent(false);
    }

    /// <summary>
    /// Marks the active tab and picks what to show. The hand page shows the deck unless a slot or
    /// card is chosen. Train and evolve show the pick list until a target exists. New-card counts
    /// update after every refresh.
    /// </summary>
    private void RefreshContent(bool fullRefresh)
    {
        _fullRefresh = fullRefresh;
        switch (_curTabPage)
        {
            case TAB_PAGE.ALL:
                buttonTabAll.SetCurrent(true);
                InitContentAll();
                break;
            case TAB_PAGE.HAND:
                buttonTabHand.SetCurrent(true);
                if (_selectedGangsterDeckIndex == -1 && _selectedGangster == null)
                {
                    InitContentHand();
                }
                else
                {
                    InitContentSelectGangster();
                }
                break;
            case TAB_PAGE.TRAIN:
                buttonTabTrain.SetCurrent(true);
                if (_selectedGangster == null)
                {
                    InitContentSelectGangster();
                }
                else
                {
                    InitContentTrain();
                }
                break;
            case TAB_PAGE.EVOLVE:
                buttonTabEvolve.SetCurrent(true);
                if (_selectedGangster == null)
                {
                    InitContentSelectGangster();
                }
                else
                {
                    InitContentEvolve();
                }
                break;
            case TAB_PAGE.SELL:
                buttonTabSell.SetCurrent(true);
                InitContentSell();
                break;
        }
        GameManager.instance.profile.UpdateNewGangsterCount();
    }

    /// <summary>
    /// The steps run in order: set the page, clear the tab highlights, hide all panels and clear
    /// the selection, then rebuild in full. After that the tutorial can react to each inventory
    /// card.
    /// </summary>
    public void SetTabPage(TAB_PAGE page)
    {
        _curTabPage = page;
        ActivateAllTabButtons();
        HideAllContent();
        RefreshContent();
        Tutorial.FinishFunctionIfExist("ShowTip");
        foreach (CardGangster gangster in GameManager.instance.profile.gangstersInventory)
        {
            Tutorial.TriggerStartEvolvePart(gangster);
        }
    }

    /// <summary>
    /// Turns off the whole content pivot and the cancel button. Each InitContent method switches
    /// back on only its own parts.
    /// </summary>
    private void HideAllContent()
    {
        pvtContent.SetActiveRecursively(false);
        MenuManager.instance.statusBar.ShowCancelButton(false);
        _selectedGangsterDeckIndex = -1;
        _selectedGangster = null;
    }

    /// <summary>
    /// Rebuilds the grid only on a full refresh, and otherwise redraws the visible cells.
    /// </summary>
    private void InitContentAll()
    {
        scrollListAll.gameObject.SetActiveRecursively(true);
        if (_fullRefresh)
        {
            CreateGangsterAllList();
            InitScrollListAllGangsters();
        }
        else
        {
            scrollListAll.RefreshListItems();
        }
        pvtAll.SetActiveRecursively(true);
        tcCardNumber.gameObject.SetActiveRecursively(true);
        tcCardNumber.Reposition();
        UpdateCardNumberContent();
        frameGray.SetHeight(15f);
    }

    /// <summary>
    /// Shows count/limit. For example, 32/30 is an overflow, so the value pulses with the blend
    /// shader. Otherwise the animation stops and the value takes the label's shader.
    /// </summary>
    private void UpdateCardNumberContent()
    {
        textCardValue.Text = string.Format("{0}/{1}", _profile.gangstersInventory.Count, _profile.gangstersInventory.limit);
        if (_profile.CheckGangOverflow())
        {
            textCardValue.renderer.material.shader = shaderFontBlend;
            textCardValue.animation.Play();
        }
        else
        {
            textCardValue.animation.Stop();
            textCardValue.renderer.material.shader = textCardLabel.renderer.material.shader;
        }
    }

    /// <summary>
    /// Adds a short-params prefab under each visible deck card, with the first slot flagged through
    /// i == 0. The total cost turns red when it exceeds the profile limit, so 52 against 50 shows a
    /// red 52.
    /// </summary>
    private void SetDeckParams(GangsterDeck deck)
    {
        for (int i = 0; i < _gangsterDeckList.Count; i++)
        {
            CardGangsterView view = FindCardInList(i, scrollListDeck);
            if (view != null)
            {
                GangsterShortParams shortParams = this.CreateOnlyPrefab<GangsterShortParams>(gangsterShortParamsPrefab, view.pvtAdditionalInfo);
                shortParams.SetData(view.card, i == 0, true, false);
            }
        }
        int deckCost = deck.GetDeckCost();
        string costText = deckCost > _profile.deckCost ? string.Format("{0}{1}[#]", Consts.STR_COLOR_TEXT_RED, deckCost) : deckCost.ToString();
        textTotalCost.Text = Strings.GetStringFormat("IDS_TEXTS_GANG_DECK_TOTAL_COST", new object[] { costText, _profile.deckCost });
    }

    /// <summary>
    /// Rebuilds the deck list and view each time, so the views already show the new arrangement.
    /// Different slots in deck1 and deck2 play the swap animation. A deck1 with no deck2 plays the
    /// change animation. When deck1 is -1 nothing plays. Both callbacks rebuild the deck list and
    /// reset the indices.
    /// </summary>
    private void InitContentHand()
    {
        scrollListDeck.gameObject.SetActiveRecursively(true);
        CreateGangsterDeckList();
        InitScrollListDeck();
        SetDeckParams(_deck);
        pvtHand.SetActiveRecursively(true);
        pvtCrewHeader.SetActiveRecursively(true);
        pvtLeaderHeader.SetActiveRecursively(true);
        frameGray.SetHeight(200f);
        if (_selectedGangsterDeck1Index != -1)
        {
            if (_selectedGangsterDeck2Index != -1)
            {
                if (_selectedGangsterDeck2Index != _selectedGangsterDeck1Index)
                {
                    StartCoroutine(PlayCardSwapAnimation(FindCardInList(_selectedGangsterDeck1Index, scrollListDeck), FindCardInList(_selectedGangsterDeck2Index, scrollListDeck), () =>
                    {
                        CreateGangsterDeckList();
                        _selectedGangsterDeck1Index = -1;
                        _selectedGangsterDeck2Index = -1;
                    }));
                }
            }
            else
            {
                StartCoroutine(PlayCardChangeAnimation(FindCardInList(_selectedGangsterDeck1Index, scrollListDeck), () =>
                {
                    CreateGangsterDeckList();
                    _selectedGangsterDeck1Index = -1;
                    _selectedGangsterDeck2Index = -1;
                }));
            }
        }
    }

    private void InitContentSell()
    {
        InitContentGangsterList();
        pvtFilter.SetActiveRecursively(true);
        buttonAction.gameObject.SetActiveRecursively(true);
        buttonDeselect.gameObject.SetActiveRecursively(true);
        pvtSell.SetActiveRecursively(true);
        tcCardNumber.gameObject.SetActiveRecursively(true);
        tcCardNumber.Reposition();
        UpdataDataSell();
        frameGray.SetHeight(FRAME_GRAY_HEIGHT);
    }

    /// <summary>
    /// Shared by sell, train and evolve. A full refresh rebuilds _gangsterList and reinitialises
    /// the list, and otherwise the visible items are only redrawn.
    /// </summary>
    private void InitContentGangsterList()
    {
        scrollList.gameObject.SetActiveRecursively(true);
        if (_fullRefresh)
        {
            CreateGangsterList();
            InitScrollListGangsters();
        }
        else
        {
            scrollList.RefreshListItems();
        }
    }

    /// <summary>
    /// Forces a full rebuild so the grid carries the current tab's tints. The cancel button is
    /// turned on here only for the hand page.
    /// </summary>
    private void InitContentSelectGangster()
    {
        _fullRefresh = true;
        InitContentAll();
        if (_curTabPage == TAB_PAGE.HAND)
        {
            MenuManager.instance.statusBar.ShowCancelButton(true);
        }
        textSelectGangster.gameObject.SetActiveRecursively(true);
        textSelectGangster.animation.Play();
    }

    /// <summary>
    /// Without a target only the list and buttons appear. With one, the view under pvtCard is
    /// reused or created once. The skill-up notice stays hidden until OnAction shows it.
    /// </summary>
    private void InitContentTrain()
    {
        InitContentGangsterList();
        pvtFilter.SetActiveRecursively(true);
        MenuManager.instance.statusBar.ShowCancelButton(true);
        buttonAction.gameObject.SetActiveRecursively(true);
        buttonDeselect.gameObject.SetActiveRecursively(true);
        if (_selectedGangster != null)
        {
            pvtTrain.SetActiveRecursively(true);
            pvtCard.gameObject.SetActiveRecursively(true);
            textNotification.gameObject.SetActiveRecursively(false);
            textNotification.Text = Strings.GetString("IDS_TEXTS_GANG_SKILL_LEVEL_UP");
            CardGangsterView view;
            if (pvtCard.GetChildCount() > 0)
            {
                view = pvtCard.GetChild(0).GetComponent<CardGangsterView>();
            }
            else
            {
                view = this.CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard);
            }
            view.SetData(_selectedGangster);
            view.actionRefreshFav = RefreshContentNotFull;
            UpdateDataTrain();
        }
        frameGray.SetHeight(FRAME_GRAY_HEIGHT);
    }

    /// <summary>
    /// Shows the target and a preview card built from evolveResult. Any entry whose amount is zero,
    /// that sits in the deck, or that is marked FAV disables the button, and an empty list leaves
    /// it enabled. The arrow is placed at half the button's width.
    /// </summary>
    private void InitContentEvolve()
    {
        InitContentGangsterList();
        buttonAction.gameObject.SetActiveRecursively(true);
        MenuManager.instance.statusBar.ShowCancelButton(true);
        if (_selectedGangster != null)
        {
            pvtEvolve.SetActiveRecursively(true);
            pvtCard.gameObject.SetActiveRecursively(true);
            pvtCardRes.gameObject.SetActiveRecursively(true);
            CardGangsterView view;
            if (pvtCard.GetChildCount() > 0)
            {
                view = pvtCard.GetChild(0).GetComponent<CardGangsterView>();
            }
            else
            {
                view = this.CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard);
            }
            view.SetData(_selectedGangster);
            view.actionRefreshFav = RefreshContentNotFull;
            CardGangster result = new CardGangster();
            result.Init(_selectedGangster.data.evolveResult, _selectedGangster.data.id);
            CardGangsterView resultView;
            if (pvtCardRes.GetChildCount() > 0)
            {
                resultView = pvtCardRes.GetChild(0).GetComponent<CardGangsterView>();
            }
            else
            {
                resultView = this.CreatePrefab<CardGangsterView>("CardGangsterView", pvtCardRes);
            }
            resultView.SetData(result);
            resultView.actionRefreshFav = null;
            bool canEvolve = true;
            foreach (SelectableCard card in _gangsterList)
            {
                CardGangster material = card.card as CardGangster;
                if (material.amount == 0 || _deck.FindGangsterIndex(material) > -1 || material.attribute == CardGangster.ATTRIBUTE.FAV)
                {
                    canEvolve = false;
                    break;
                }
            }
            textEvolveResult.Text = GetEvolveRarityString(_selectedGangster.data);
            buttonAction.SetEnable(canEvolve);
            buttonAction.SetContentText(Strings.GetStringFormat("IDS_TEXTS_GANG_ACTION_EVOLVE_BTN", new object[] { _selectedGangster.data.evolvePrice.ToIconString(true) }));
            imageArrow.transform.localPosition = Utils.SetVectorX(imageArrow.transform.localPosition, buttonAction.view.width * 0.5f);
        }
        frameGray.SetHeight(FRAME_GRAY_HEIGHT);
    }

    /// <summary>
    /// Builds one glyph per current rarity step, then one glyph in light green for the next step,
    /// then a second glyph for each step after that, up to rarityMax. For example, rarity 2 with
    /// rarityMax 5 gives two plain glyphs, one green glyph, and two of the second glyph.
    /// </summary>
    private string GetEvolveRarityString(DataGangster data)
    {
        string result = string.Empty;
        for (int i = 0; i < data.rarity; i++)
        {
            result += 'ѡ';
        }
        result = result + Consts.STR_COLOR_TEXT_LIGHT_GREEN + 'ѡ' + Consts.STR_COLOR_TEXT_WHITE;
        for (int i = data.rarity + 1; i < data.rarityMax; i++)
        {
            result += 'Ѣ';
        }
        return result;
    }

    /// <summary>
    /// Sums sellCost over the selected cards. The button is enabled only when at least one card is
    /// selected.
    /// </summary>
    private void UpdataDataSell()
    {
        Money total = new Money();
        int selectedCount = 0;
        foreach (SelectableCard card in _gangsterList)
        {
            if (card.selected)
            {
                total += (card.card as CardGangster).sellCost;
                selectedCount++;
            }
        }
        textSellPrice.Text = total.ToIconString(true);
        buttonAction.SetContentText(Strings.GetString("IDS_TEXTS_GANG_ACTION_SELL_BTN"));
        UpdateCardNumberContent();
        buttonAction.SetEnable(selectedCount > 0);
    }

    public int GetSelectedGangsterCount()
    {
        int count = 0;
        foreach (SelectableCard card in _gangsterList)
        {
            if (card.selected)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the bonus XP and puts the total XP in xpAdd. A card whose color matches the target's
    /// gives its trainXp × trainMatchColorCoef, rounded per card. For example, 100 XP with a
    /// coefficient of 1.5 adds 150 to the total and 50 to the bonus, while a card of another color
    /// adds 100.
    /// </summary>
    private int GetTrainXp(out int xpAdd)
    {
        int bonusXp = 0;
        xpAdd = 0;
        foreach (SelectableCard card in _gangsterList)
        {
            if (card.selected)
            {
                CardGangster gangster = card.card as CardGangster;
                if (gangster.data.color == _selectedGangster.data.color)
                {
                    xpAdd += Mathf.RoundToInt(gangster.trainXp * _gameManager.consts.trainMatchColorCoef);
                    bonusXp += Mathf.RoundToInt(gangster.trainXp * (_gameManager.consts.trainMatchColorCoef - 1f));
                }
                else
                {
                    xpAdd += gangster.trainXp;
                }
            }
        }
        return bonusXp;
    }

    /// <summary>
    /// Order of checks: a card in the deck is greyed with the in-use label, then a FAV card is
    /// greyed, then an unselected card is greyed once the limit is reached, and any other card is
    /// active. This matches what SelectGangster lets the player toggle.
    /// </summary>
    private void UpdateTrainGangsterList()
    {
        bool limitReached = GetSelectedGangsterCount() >= _gameManager.consts.trainCardCountMax;
        foreach (SelectableCard card in _gangsterList)
        {
            CardGangster gangster = card.card as CardGangster;
            if (_deck.FindGangsterIndex(gangster) > -1)
            {
                card.blendColor = SelectableCard.COLOR_CARD_INACTIVE;
                card.colored = true;
                card.addInfo = Strings.GetString("IDS_TEXTS_GANG_CARD_IN_USE");
            }
            else if (gangster.attribute == CardGangster.ATTRIBUTE.FAV)
            {
                card.blendColor = SelectableCard.COLOR_CARD_INACTIVE;
                card.colored = true;
                card.addInfo = string.Empty;
            }
            else if (!card.selected && limitReached)
            {
                card.blendColor = SelectableCard.COLOR_CARD_INACTIVE;
                card.colored = true;
                card.addInfo = string.Empty;
            }
            else
            {
                card.blendColor = SelectableCard.COLOR_CARD_ACTIVE;
                card.colored = false;
                card.addInfo = string.Empty;
            }
        }
    }

    /// <summary>
    /// The XP bar's layer 0 shows XP after the gain and layer 1 shows current XP. At max level,
    /// layer 0 is empty and layer 1 is full. The price shown matches the one OnAction charges, and
    /// the button needs at least one selected card and a target below max level.
    /// </summary>
    private void UpdateDataTrain()
    {
        int xpAdd = 0;
        GetTrainXp(out xpAdd);
        int selectedCount = GetSelectedGangsterCount();
        textLevel.Text = Strings.GetStringFormat("IDS_TEXTS_GANG_TR_CUR_LVL", new object[] { _selectedGangster.level });
        textXP.Text = Strings.GetStringFormat("IDS_TEXTS_GANG_TR_CUR_XP", new object[] { _selectedGangster.xp });
        textXPRequired.Text = Strings.GetStringFormat("IDS_TEXTS_GANG_TR_XP_TO_NEXT_LVL", new object[] { _selectedGangster.requiredXP - _selectedGangster.xp });
        string gainText = Consts.STR_COLOR_TEXT_XP_GREEN + Strings.GetStringFormat("IDS_TEXTS_GANG_TR_XP_TO_GAIN", new object[] { xpAdd });
        if (_gameManager.pveEvent.IsEventActive("weekly_gang_xp_gained"))
        {
            gainText += string.Format("                {0}{1}{2}", Consts.STR_COLOR_TEXT_LBPOINTS, Strings.GetString("IDS_TEXTS_GANG_TR_PTS_TO_GAIN"), xpAdd * _gameManager.consts.lbpTrainModifier);
        }
        textXPGain.Text = gainText;
        if (_selectedGangster.HasLevelMax())
        {
            barXP.SetBarProgress(0, 0f, _selectedGangster.requiredXP);
            barXP.SetBarProgress(1, _selectedGangster.requiredXP, _selectedGangster.requiredXP);
        }
        else
        {
            barXP.SetBarProgress(0, _selectedGangster.xp + xpAdd, _selectedGangster.requiredXP);
            barXP.SetBarProgress(1, _selectedGangster.xp, _selectedGangster.requiredXP);
        }
        Money price = _selectedGangster.data.trainPrice * (float)_selectedGangster.level * (float)selectedCount;
        buttonAction.SetContentText(Strings.GetStringFormat("IDS_TEXTS_GANG_ACTION_TRAIN_BTN", new object[] { price.ToIconString(true) }));
        buttonAction.SetEnable(selectedCount > 0 && !_selectedGangster.HasLevelMax());
    }

    /// <summary>
    /// The base close runs first, then the lists are freed, and only then is the listener told.
    /// </summary>
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
        ReleaseData();
        CallAction(ref actionPopupClosed);
    }

    /// <summary>
    /// The purchase dialog opens only while the slot limit is below gangSlotMax.
    /// </summary>
    private void OnShowMoreSlotPopup()
    {
        if (GameManager.instance.profile.gangstersInventory.limit < GameManager.instance.consts.gangSlotMax)
        {
            Dialogs.OnShowMoreSlotPopup(RefreshContentAfterAddMoreSlots);
        }
        else
        {
            Dialogs.ShowGangLimitAchieved();
        }
    }

    /// <summary>
    /// A full refresh adds the new empty slots to the grid before ahNewSlots animates them.
    /// </summary>
    private void RefreshContentAfterAddMoreSlots()
    {
        RefreshContent();
        ahNewSlots.StartAnim(_gangsterAllList);
    }

    /// <summary>
    /// The deck data and the views are already swapped when this runs, so each view starts at the
    /// other's x and slides home with a quintic ease-in. The z offsets of -20 and -30 keep the two
    /// cards at different depths while they cross. Input stays disabled, and the final positions
    /// are snapped to the exact originals.
    /// </summary>
    private IEnumerator PlayCardSwapAnimation(CardGangsterView cardView1, CardGangsterView cardView2, Action actionAnimFinished)
    {
        AudioManager.Play("SoundGangsterEquipUnequip");
        cardView1.SetSelectionAndNameVisibility(false);
        cardView2.SetSelectionAndNameVisibility(false);
        Transform tr1 = cardView1.transform;
        Transform tr2 = cardView2.transform;
        WindowManager.uiEnabled = false;
        Vector3 pos1 = tr2.position;
        Vector3 pos2 = tr1.position;
        Vector3 curPos1 = tr2.position;
        Vector3 curPos2 = tr1.position;
        curPos1.z -= 20f;
        curPos2.z -= 30f;
        float t = 0f;
        while (t < CARD_SWAP_ANIM_DUR)
        {
            curPos1.x = EZAnimation.quinticIn(t, pos1.x, pos2.x - pos1.x, CARD_SWAP_ANIM_DUR);
            tr1.position = curPos1;
            curPos2.x = EZAnimation.quinticIn(t, pos2.x, pos1.x - pos2.x, CARD_SWAP_ANIM_DUR);
            tr2.position = curPos2;
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        tr1.position = pos2;
        tr2.position = pos1;
        cardView1.SetSelectionAndNameVisibility(true);
        cardView2.SetSelectionAndNameVisibility(true);
        WindowManager.uiEnabled = true;
        if (actionAnimFinished != null)
        {
            actionAnimFinished();
        }
        yield return null;
    }

    /// <summary>
    /// Shrinks the card from 1.3 to 1.0 with a quintic ease-in while its off-stage part is hidden,
    /// then snaps the scale to one and turns input back on.
    /// </summary>
    private IEnumerator PlayCardChangeAnimation(CardGangsterView cardView, Action actionAnimFinished)
    {
        AudioManager.Play("SoundGangsterEquipUnequip");
        WindowManager.uiEnabled = false;
        cardView.ShowOffStagePart(false);
        float t = 0f;
        while (t <= CARD_CHANGE_ANIM_DUR)
        {
            float scale = EZAnimation.quinticIn(t, 1.3f, -0.3f, CARD_CHANGE_ANIM_DUR);
            cardView.transform.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        cardView.transform.localScale = Vector3.one;
        cardView.ShowOffStagePart(true);
        WindowManager.uiEnabled = true;
        if (actionAnimFinished != null)
        {
            actionAnimFinished();
        }
        yield return null;
    }

    /// <summary>
    /// When the deck costs more than the profile's deckCost, every slot from index 1 upward is
    /// emptied and only slot 0 is kept. For example, a cost of 60 against a limit of 50 leaves just
    /// the card in slot 0.
    /// </summary>
    private void FixCostOverflow()
    {
        int maxCost = GameManager.instance.profile.deckCost;
        int deckCost = _deck.GetDeckCost();
        if (deckCost > maxCost)
        {
            for (int i = 1; i < _deck.Length(); i++)
            {
                _deck.SetItem(null, i);
            }
            _gameManager.Save();
        }
    }

    private void PlayEvolveAnimation(CardGangster card, CardGangster cardRes)
    {
        StartCoroutine(StartEvolveAnimation(card, cardRes));
    }

    /// <summary>
    /// Input is disabled throughout. Each material in turn flies to the target card over 0.3
    /// seconds, shrinking to half size, and the card plays its animation after each one. Then an
    /// effect plays, the result card appears after 0.3 seconds while the old card fades over 0.8
    /// seconds and is destroyed, and after 1.4 more seconds the curtain is cleared. Scales are
    /// restored, input is turned back on, and EvolveComplete runs.
    /// </summary>
    private IEnumerator StartEvolveAnimation(CardGangster card, CardGangster cardRes)
    {
        WindowManager.uiEnabled = false;
        Transform curtain = this.CreatePrefab<Transform>("Curtain", pvtEvolveAnim);
        EvoCardGangsterView cardUI = this.CreatePrefab<EvoCardGangsterView>("EvoCardGangsterView", curtain);
        cardUI.transform.position = Utils.SetVectorZ(pvtCard.transform.position, curtain.position.z - 10f);
        cardUI.SetData(card);
        pvtCard.gameObject.SetActiveRecursively(false);
        List<IUIListObject> items = scrollList.GetItems();
        List<Transform> trs = new List<Transform>();
        foreach (IUIListObject item in items)
        {
            Transform itemTr = item.gameObject.GetComponent<CardGangsterView>().transform;
            itemTr.position = Utils.SetVectorZ(itemTr.position, curtain.position.z - 1f);
            trs.Add(itemTr);
        }
        CardGangsterView cardUIRes = this.CreatePrefab<CardGangsterView>("CardGangsterView", curtain);
        cardUIRes.transform.position = Utils.SetVectorZ(pvtCard.transform.position, curtain.position.z - 6f);
        cardUIRes.gameObject.SetActiveRecursively(false);
        foreach (Transform tr in trs)
        {
            Vector3 posStart = tr.position;
            Vector3 posEnd = cardUI.transform.position;
            posEnd.z = curtain.position.z - 1f;
            Vector3 curPos = posStart;
            bool finished = false;
            float dur = 0.3f;
            float t = 0f;
            do
            {
                // t is clamped to dur on the last pass, so val reaches exactly 1 and the card ends
                // at posEnd at half scale.
                if (t >= dur)
                {
                    t = dur;
                    finished = true;
                }
                float val = EZAnimation.quinticIn(t, 0f, 1f, dur);
                curPos = posStart + (posEnd - posStart) * val;
                float scale = 1f - 0.5f * val;
                tr.position = curPos;
                tr.localScale = Vector3.one * scale;
                t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            } while (!finished);
            cardUI.PlayAnimation();
            yield return new WaitForEndOfFrame();
        }
        GameObject shine = CreatePrefab("FX/Card/CardUnlockFxPrefab", curtain);
        shine.GetComponentInChildren<AnimEventCatcher>().animation.Play();
        shine.transform.position = cardUI.transform.position;
        yield return new WaitForSeconds(0.3f);
        cardUIRes.gameObject.SetActiveRecursively(true);
        cardUIRes.SetData(cardRes);
        float fadeDur = 0.8f;
        float fadeT = 0f;
        while (fadeT < fadeDur)
        {
            fadeT += Time.deltaTime;
            if (fadeT > fadeDur)
            {
                fadeT = fadeDur;
            }
            cardUI.SetAlpha(1f - fadeT / fadeDur);
            yield return new WaitForEndOfFrame();
        }
        cardUI.ReleaseData();
        Destroy(cardUI.gameObject);
        yield return new WaitForSeconds(1.4f);
        Utils.DestroyAllChildren(pvtEvolveAnim);
        foreach (Transform tr in trs)
        {
            tr.localScale = Vector3.one;
        }
        WindowManager.uiEnabled = true;
        EvolveComplete(cardRes);
        yield return null;
    }

    /// <summary>
    /// These values match the prefab indices EventFillGangstersAll passes to controller.Setup.
    /// </summary>
    public enum CELL_TYPE
    {
        EMPTY = -1,
        GANGSTER = 0,
    }
}
