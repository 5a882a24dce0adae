/*
 * Shows a popup where the player picks a co-op partner, one leader card per potential partner,
 * before a house combat. SetData resets the side panel, shows a wait indicator and does a full
 * refresh; the list is built from PVECoopHelper's partners, sorted by the current GangFilter, and
 * handed to the paged scroll list. The scroll list fills its visible cards through EventFillDeck.
 * If the partners are not loaded yet, a coroutine polls every frame and refreshes again once they
 * arrive. Picking a card fills the detail panel, and Accept writes that card into the deck before
 * opening the precombat popup.
 */
using System.Collections;
using System.Collections.Generic;

public class PopupPartnersList : WindowBackground
{
	public UnityEngine.Transform pvtCard;
	public UnityEngine.Transform pvtParams;
	public SpriteText textPartnerName;
	public SpriteText textPartnerStatus;
	public SpriteText textPartnerRank;
	public SpriteText textSocialPoints;
	public SpriteText textTitle;
	public System.Action actionPopupClosed;
	public SlicedSprite frameGray;
	public SlicedButtonView buttonAccept;
	public PageScrollList scrollListPartners;
	public SwingButtonView buttonFilter;
	public SpriteText textFilter;
	
	private CardGangsterView        _cardGangster;
	private GangsterParams          _gangsterParameters;
	private CardHouse               _cardHouse;
	public UnityEngine.Transform    pvtWaitIndicator;
	private GangFilter              _filter = new GangFilter();
	private List<SelectableCard>    _partnersList = new List<SelectableCard>();
	
	void Awake()
	{
		scrollListPartners.viewableArea.x = Utils.GetUICameraWidth();
		scrollListPartners.EventFillData = EventFillDeck;
		scrollListPartners.EventFreeData = EventFreeDeck;
		
		buttonAccept.SetAction(OnAccept);
		buttonFilter.SetAction(OnFilterChange);
		
		// The card and parameter views are reused if the pivot already holds a child, so a pooled
		// or reopened window does not stack a second prefab under the same pivot.
		if (pvtCard.GetChildCount() > 0)
		{
			_cardGangster = pvtCard.GetChild(0).GetComponent<CardGangsterView>();
		} else {
			_cardGangster = CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard);
		}
		
		if (pvtParams.GetChildCount() > 0)
		{
			_gangsterParameters = pvtParams.GetChild(0).GetComponent<GangsterParams>();
		} else {
			_gangsterParameters = CreatePrefab<GangsterParams>("GangsterParams", pvtParams);
		}
	}
	
	void Start()
	{
		frameGray.SetWidth(Utils.GetUICameraWidth());
	}
	
	/// <summary>
	/// Runs only on a full refresh. Partners are skipped if they are null or have no leader card,
	/// so the list can be shorter than the partner collection.
	/// </summary>
	private void CreatePartnersList()
	{
		_partnersList.Clear();
		// A null collection means the partners are not loaded yet. The list stays empty, so the
		// scroll list is built with zero items until WaitPartnersReady refreshes again.
		if (PVECoopHelper.GetPotentialPartners() == null)
        {
            StartCoroutine(WaitPartnersReady());
        }
        else
        {
            WindowManager.instance.ShowWaitIndicator(false);

            foreach (var coopPartner in PVECoopHelper.GetPotentialPartners())
            {
                if (coopPartner != null)
                {
                    CardGangster card = coopPartner.GetLeaderCard();
                    if (card != null)
                    {
                        SelectableCard newPartner = new SelectableCard(card);
                        newPartner.title = coopPartner.GetPlayerName();
                        newPartner.friend = coopPartner;
                        _partnersList.Add(newPartner);
                    }
                }
            }
        }
		// The list is sorted even when it is empty, so the order always follows the current filter
		// before the scroll list reads it.
		_filter.Sort(_partnersList);
	}

    /// <summary>
    /// Checks once per frame until the partners exist, then does a full refresh. That refresh now
    /// takes the non-null branch in CreatePartnersList, so the polling does not start again.
    /// </summary>
    private IEnumerator WaitPartnersReady()
    {
        while (PVECoopHelper.GetPotentialPartners() == null)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }
        WindowManager.instance.ShowWaitIndicator(false);
        RefreshContent(true);
    }
	
	/// <summary>
	/// Frees the old item views before Init so that EventFreeDeck releases their data, then jumps
	/// back to the first item.
	/// </summary>
	private void InitScrollListPartners()
	{
		scrollListPartners.FreeItems();
		scrollListPartners.Init(_partnersList.Count);
		scrollListPartners.ScrollToItemIndexInstantly(0);
	}
	
	/// <summary>
	/// A null card keeps the previous _cardHouse and title. Every other field is reset, and Accept
	/// stays disabled until OnSelectPartner runs.
	/// </summary>
	public void SetData(CardHouse card)
	{	
		if (card != null)
		{
			_cardHouse = card;
			textTitle.Text = Zenmetor.Localization.Strings.GetString(card.GetCurrentCombat().name);
		}
		_cardGangster.SetData((CardGangster)null);
		_gangsterParameters.SetData(null);
		textPartnerName.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_PRECOMBAT_SELECT_FRIEND");
		textPartnerStatus.Text = string.Empty;
		textPartnerRank.Text = string.Empty;
		textSocialPoints.Text = string.Empty;
		buttonAccept.SetEnable(false);
		WindowManager.instance.ShowWaitIndicator(true, pvtWaitIndicator.position);

		// Each time the window is opened the filter goes back to index 0 and its name is shown
		// again.
		_filter.SetFilter(0);
		textFilter.Text = _filter.GetCurFilterName(); 
		RefreshContent(true);
	}

	/// <summary>
	/// A partial refresh only re-sorts the existing SelectableCard objects, so their selected flags
	/// survive a filter change. A full refresh rebuilds the list and drops those flags.
	/// </summary>
	private void RefreshContent(bool fullRefresh)
	{
		if (fullRefresh)
		{
			CreatePartnersList();
		}
		else
		{
			_filter.Sort(_partnersList);
		}
		InitScrollListPartners();
	}

	public override void ReleaseData()
	{
		scrollListPartners.FreeItems();
	}
	
	/// <summary>
	/// Called by the scroll list for each visible slot, with index as a position in _partnersList.
	/// The status line reads as the relation label followed by "+" and the bonus amount, for
	/// example "label +3".
	/// </summary>
	private void EventFillDeck(IUIObject container, int index)
	{
		CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		card.name = "CardGangsterView" + index;
		card.SetData(_partnersList[index], _filter.GetCurFilterInfoType());
		card.SetName(_partnersList[index].title);
		card.actionSelect = OnSelectPartner;
		bool isExplorer = _partnersList[index].friend.GetRelation() == Relation.EXPLORER;
		string partnerStatus = Zenmetor.Localization.Strings.GetString(isExplorer ? "IDS_TEXTS_FRIEND_LABEL_EXPLORER" : "IDS_TEXTS_FRIEND_LABEL_FRIEND");
		partnerStatus = string.Format("{0} +{1}", partnerStatus, PVECoopHelper.GetBonusAmount(_partnersList[index].friend));
		card.SetAddInfo(partnerStatus, isExplorer ? Consts.COLOR_INFO_BACK_EXPLORER: Consts.COLOR_INFO_BACK_FRIEND);
		
		// Filling the last item counts as the moment the list is ready. This happens only once the
		// real partners exist, so a bot or tutorial step waiting on "WaitCreatePartnersLists" can
		// continue.
		if (PVECoopHelper.GetPotentialPartners() != null && index == (_partnersList.Count - 1))
		{
			Bot.ReactionIfPlanned("WaitCreatePartnersLists");
			Tutorial.FinishFunctionIfExist("WaitCreatePartnersLists");
		}
	}
	
	private void EventFreeDeck(IUIObject container, int index)
	{
		CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		card.ReleaseData();
	}
	
	/// <summary>
	/// Clears selection in two places: the live item views (redrawn only if they were selected) and
	/// every entry in the data list, which covers entries that have no view at the moment. Then it
	/// marks only the chosen card.
	/// </summary>
	private void OnSelectPartner(CardGangsterView selectedCard)
	{
		List<IUIListObject> items = scrollListPartners.GetItems();
		
		foreach (IUIListObject item in items)
		{
			CardGangsterView card = item.gameObject.GetComponent<CardGangsterView>();
			if (card.scard.selected)
			{
				card.scard.selected = false;
				card.UpdateData();
			}
		}
		
		foreach (SelectableCard partnerCard in _partnersList)
		{
			partnerCard.selected = false;
		}
		
		if (!selectedCard.scard.selected)
		{
			selectedCard.scard.selected = true;
			selectedCard.UpdateData();
		}		
		buttonAccept.SetEnable(true);
		CardGangster cardGangsterData = selectedCard.card;
		_cardGangster.SetData(cardGangsterData);
		
		CoopPartner partner = FindPartnerByCard(cardGangsterData);
		
		textPartnerName.Text = partner.GetPlayerName();
		// FRIEND and INVITED_FRIEND both count as friend here. Any other relation gets the
		// explorer text and colour.
		textPartnerStatus.Text = Zenmetor.Localization.Strings.GetString(
				((partner.GetRelation() == Relation.FRIEND) || (partner.GetRelation() == Relation.INVITED_FRIEND)) ? "IDS_TEXTS_FRIEND" : "IDS_TEXTS_EXPLORER");
		textPartnerStatus.SetColor(
				((partner.GetRelation() == Relation.FRIEND) || (partner.GetRelation() == Relation.INVITED_FRIEND)) ? Consts.COLOR_TEXT_PARTNER_FRIEND : Consts.COLOR_TEXT_PARTNER_EXPLORER);
		textPartnerRank.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_STATUS_BAR_LVL", partner.GetPlayerLevel());
		textSocialPoints.Text = string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_SOCIAL_POINTS_BONUS_PRECOMBAT"), PVECoopHelper.GetBonusAmount(partner));
		textSocialPoints.SetColor(
			((partner.GetRelation() == Relation.FRIEND) || (partner.GetRelation() == Relation.INVITED_FRIEND)) ? Consts.COLOR_TEXT_PARTNER_FRIEND : Consts.COLOR_TEXT_PARTNER_EXPLORER);
		
		_gangsterParameters.SetData(cardGangsterData);
	}

	/// <summary>
	/// Compares by reference against each entry's leader card and returns the first match, or null.
	/// </summary>
	private CoopPartner FindPartnerByCard(CardGangster card)
	{
		foreach (SelectableCard item in _partnersList)
		{
		    if (item.card == card)
            {
                return item.friend;
            }
		}
		
		return null;
	}
	
	/// <summary>
	/// The chosen card goes into deck index 4 before popup.SetData runs. PopupPrecombat builds its
	/// deck list from gangsterDeck during SetData, so it shows the partner's card in that slot.
	/// </summary>
	public void OnAccept()
	{
		PopupPrecombat popup = WindowManager.instance.ShowWindow<PopupPrecombat>("PopupPrecombat");
		GameManager.instance.profile.gangsterDeck[4] = _cardGangster.card;
		popup.SetData(_cardHouse, FindPartnerByCard(_cardGangster.card));
		Tutorial.FinishFunctionIfExist("ShowTip");
	}
	
	public override void OnCloseWindow()
	{	
		base.OnCloseWindow();
		ReleaseData();
		CallAction(ref actionPopupClosed);
	}

	/// <summary>
	/// The filter steps back when the left side of the swing button was pressed and forward
	/// otherwise. Only a re-sort is needed because the set of partners does not change.
	/// </summary>
	private void OnFilterChange()
	{
		_filter.ChangeFilter(buttonFilter.ptrOnLeft ? -1 : 1);
		textFilter.Text = _filter.GetCurFilterName(); 
		RefreshContent(false);
	}
};
