/*
 * Runs a full-width social window with up to four tabs: friends, messages, search and an event
 * leaderboard. SetTabPage records the tab, clears all tab highlights, hides the content root and
 * calls RefreshContent, which rebuilds the chosen page. Filter changes, a reported friend-list
 * change and a sent invite also lead to RefreshContent. The friends tab builds _gangsterList from
 * friends' combat info, with one entry per friend carrying that friend's leader card. It sorts the
 * list with the GangFilter and feeds it to the paged scroll list through EventFill and EventFree.
 * The current selection drives the friend detail panel and is the target of the request button,
 * which unfriends on the friends tab and sends an invite on the others. SetData attaches three
 * manager callbacks and OnCloseWindow detaches them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupFriends : WindowBackground {

	/// <summary>
	/// The gray frame uses this height on the friends and search tabs; the messages and leaderboard
	/// tabs set it to 200.
	/// </summary>
	private const int FRAME_GRAY_HEIGHT = 78;

	//----------------------------------------------------------------
	// field
	//----------------------------------------------------------------

	public Action actionPopupClosed;
	public TabButtonView buttonTabFriends;
	public TabButtonView buttonTabMessages;
	public TabButtonView buttonTabSearch;
	public TabButtonView buttonTabLeaderboards;
	public PageScrollList scrollList;

	public SlicedSprite frameGray;
	public SlicedSprite frameGrayForeground;

	public GameObject pvtContent;

	public GameObject pvtFriends;
	public Transform pvtGangsterParams;
	public Transform pvtCard;
	public GangsterParams gangsterParamsPrefab;
	public SpriteText textFriendName;
	public SpriteText textFriendLevel;
	public SpriteText textFriendTime;
	private GangsterParams _gangsterParams;
	
	public SpriteText textFilter;
	public SwingButtonView buttonFilter;
	public SlicedButtonView buttonSendRequest;

	public SpriteText textFriendsCount;
	
	public SlicedButtonView buttonSearch;
	public UITextField textFieldFriendName;

	public GameObject pvtMessages;
	public PageMessages pageMessages;

	public GameObject pvtLeaderboards;
	public PageLeaderboards pageLeaderboards;

	public GameObject pvtFriendInfo;

	public GameObject pvtSearch;
	public SpriteText textWarn;
	public SpriteText textYourID;
	public PageInviteFriend pageInviteFriend;
	private PlayerProfile _profile;
	private GameManager		_gameManager;

	/// <summary>
	/// _curTabPage decides which page RefreshContent rebuilds and whether OnRequest unfriends or
	/// invites.
	/// </summary>
	private TAB_PAGE		_curTabPage;

	/// <summary>
	/// After IndexSelectableList, each entry's index equals its list position. A
	/// _selectedGangsterIndex of -1 means nothing is selected. On the search tab, _selectedGangster
	/// can point to a found player who is not in this list.
	/// </summary>
	List<SelectableCard>	_gangsterList = new List<SelectableCard>();
	int 					_selectedGangsterIndex;
	SelectableCard 			_selectedGangster;

	public SpriteText textStandBy;
	
	GangFilter	_filter = new GangFilter();
	
	//----------------------------------------------------------------
	// MonoBehavoir
	//----------------------------------------------------------------

	void Awake()
	{
		buttonTabFriends.SetAction( SetTabPage, TAB_PAGE.FRIENDS );
		buttonTabMessages.SetAction( SetTabPage, TAB_PAGE.MESSAGES );
		buttonTabSearch.SetAction( SetTabPage, TAB_PAGE.SEARCH);
		buttonTabLeaderboards.SetAction( SetTabPage, TAB_PAGE.LEADERBOARDS);
		buttonSendRequest.SetAction( OnRequest );
		buttonFilter.SetAction( OnFilterChange );
		// The scroll list's visible width is matched to the UI camera width so that pages span the
		// screen.
		scrollList.viewableArea.x = Utils.GetUICameraWidth();
		// The scroll list calls these handlers as it fills and frees item containers for the
		// visible page.
		scrollList.EventFillData = EventFill;
		scrollList.EventFreeData = EventFree;

		// The parameter panel is created once here and then reused by every UpdateDataFriend call.
		_gangsterParams = CreatePrefab<GangsterParams>( gangsterParamsPrefab, pvtGangsterParams );
		Preload();
		
		// The invite page shows and hides its wait indicator through this window, which also hides
		// the friend details while the indicator is up.
		pageInviteFriend.actionShowWaitIndicator = ShowWaitIndicatorSearch;
		
		textStandBy.Hide( true );
	}
	
	/// <summary>
	/// While the indicator is visible, the ID text, friend info and card are hidden; when it goes
	/// away, only the ID text returns. y sets the indicator's vertical position and keeps its x and
	/// z.
	/// </summary>
	void ShowWaitIndicatorSearch( bool visible, float y, bool blockInput )
	{
		if( visible )
		{
			textYourID.gameObject.SetActiveRecursively(false);
			pvtFriendInfo.SetActiveRecursively( false );
			pvtCard.gameObject.SetActiveRecursively( false );
		}
		else
		{
			textYourID.gameObject.SetActiveRecursively(true);
		}

		WindowManager.instance.ShowWaitIndicatorAndBlockInput( visible, Utils.SetVectorY( WindowManager.instance.waitIndicator.transform.localPosition, y ) );
	}

	void Start()
	{
		// Both gray frames are stretched to the UI camera width once, in Start.
		frameGray.SetWidth( Utils.GetUICameraWidth() );
		frameGrayForeground.SetWidth( Utils.GetUICameraWidth() );
	}

	private void EventFill( IUIObject container, int index )
	{
		// The container index is used directly as the position in _gangsterList. The current
		// filter's info type decides what the card shows, and the select callback is reattached on
		// every fill.
		CardGangsterView popupCard = container.gameObject.GetComponent<CardGangsterView>();
		popupCard.SetData( _gangsterList[index], _filter.GetCurFilterInfoType() );
		popupCard.SetName( _gangsterList[index].title );
		popupCard.actionSelect = OnSelectGangster;
	}
	
	private void EventFree( IUIObject container, int index )
	{
		CardGangsterView popupCard = container.gameObject.GetComponent<CardGangsterView>();
		popupCard.ReleaseData();
	}

	/// <summary>
	/// The handler deselects the previously selected entry when a different one is picked, and
	/// refreshes that entry's view if it is on the current page. It then selects the picked entry
	/// unless it is already selected, so tapping the selected card again keeps it selected. The
	/// detail panel is refreshed in every case.
	/// </summary>
	void OnSelectGangster( CardGangsterView selectedCard )
	{
		if( _selectedGangsterIndex > -1 && selectedCard.scard.index != _selectedGangsterIndex )
		{
			_gangsterList[_selectedGangsterIndex].selected = false;
			CardGangsterView popupCard = FindCardInList( _selectedGangsterIndex, scrollList );
			if( popupCard != null ) popupCard.UpdateData();
		}

		if( !selectedCard.scard.selected )
		{
			selectedCard.scard.selected = true;
			SetSelectedGangsterIndex( selectedCard.scard.index );
			selectedCard.UpdateData();
		}

		UpdateDataFriend();
	}

	/// <summary>
	/// The index and the reference are kept in step; -1 clears the reference.
	/// </summary>
	private void SetSelectedGangsterIndex( int selectedGangsterIndex )
	{
		_selectedGangsterIndex = selectedGangsterIndex;
		_selectedGangster = _selectedGangsterIndex > -1 ? _gangsterList[_selectedGangsterIndex] : null;
	}

	/// <summary>
	/// An index beyond the list, such as 0 on an empty list, leaves the selection unchanged.
	/// </summary>
	private void SelectGangster( int selectedGangsterIndex )
	{
		if( _gangsterList.Count > selectedGangsterIndex )
		{
			_gangsterList[selectedGangsterIndex].selected = true;
			SetSelectedGangsterIndex( selectedGangsterIndex );
			
			CardGangsterView popupCard = FindCardInList( _selectedGangsterIndex, scrollList );
			if( popupCard != null ) popupCard.UpdateData();
		}
	}

    public override void SetData()
    {
		// The parameterless overload opens the friends tab.
		SetData( TAB_PAGE.FRIENDS );
    }

	public void SetData( TAB_PAGE tab )
	{
		_gameManager = GameManager.instance;
		_profile = _gameManager.profile;
		
		// The filter resets to its first entry each time the window is set up.
		_filter.SetFilter(0);
		textFilter.Text = _filter.GetCurFilterName();

		textYourID.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_FREINDS_YOUR_ID", GameSpyObject.Instance.PVPDataManager.OwnRecord.user.uniqueNick);

		// The friend-list handler is assigned, which replaces any earlier one, while the other two
		// are added with +=. OnCloseWindow removes all three.
		GameSpyObject.Instance.FriendsManager.actionFriendListChanged = RefreshContent;
		// The friends tab badge starts at 0, and the messages badge starts at the current unread
		// count.
		buttonTabFriends.SetValue(0);
	    GameSpyObject.Instance.MessageManager.actionNewMessagesNumberReceived += UpdateMessagesNotificator;
	    UpdateMessagesNotificator(GameSpyObject.Instance.MessageManager.GetNumberOfUnreadMessages());
		
		GameSpyObject.Instance.FriendsManager.actionNewFriendAdded += UpdateNewFriendsNotificator;

		// The leaderboard tab appears only while an event is running; the visible tabs are
		// centered as a group of three or four.
		DataEvent currentEvent = _gameManager.pveEvent.GetCurrentEvent();
		if ( currentEvent == null )
		{
			Utils.CenterTabButtons(new TabButtonView[]{buttonTabFriends, buttonTabMessages, buttonTabSearch} );
			buttonTabLeaderboards.gameObject.SetActiveRecursively(false);
		}
		else
		{
			Utils.CenterTabButtons(new TabButtonView[]{buttonTabFriends, buttonTabMessages, buttonTabSearch, buttonTabLeaderboards} );
		}
		
		SetTabPage( tab );
	}

	//------------------------------------------------------------------------------------//
	bool CheckFilter( Filter filter, string value )
	//------------------------------------------------------------------------------------//
	{
		if( filter.Length == 0 ) return true;
		
		foreach( FilterCategory cat in filter.filter )
		{
			if( cat.category == value ) return true;
		}
		
		return false;
	}

	//------------------------------------------------------------------------------------//
	void CreateGangsterList()
	//------------------------------------------------------------------------------------//
	{
		// The selection is cleared before the list is rebuilt so that no old index points into the
		// new list.
		SetSelectedGangsterIndex( -1 );
		_gangsterList.Clear();

		// Combat info can be in one of three states. Ready builds and sorts the list. Failed shows
		// the network-error text. Anything else shows the wait indicator at y = -40 and leaves the
		// list empty.
		if( GameSpyObject.Instance.FriendsManager.FriendCombatInfoReady() )
		{
			List<ScoreRecord> friendCombatInfos = GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo();
			foreach( ScoreRecord friendCombatInfo in friendCombatInfos )
			{
				CoopPartner coopPartner = new CoopPartner(friendCombatInfo, Relation.FRIEND);

				CardGangster cardGangster = coopPartner.GetLeaderCard();
				SelectableCard card = new SelectableCard(cardGangster);
				card.title = coopPartner.GetPlayerName();
				card.friend = coopPartner;
				_gangsterList.Add( card );
			}
			
			// The list is sorted before the first entry is selected and before the entries are
			// indexed, so entry 0 is the first one in filter order.
			_filter.Sort( _gangsterList );
			
			WindowManager.instance.ShowWaitIndicator( false );
			textStandBy.Hide( true );
		}
		else if( GameSpyObject.Instance.FriendsManager.GettingFriendCombatInfoFailed() )
		{
			textStandBy.Hide( false );
			textStandBy.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NETWORK_ERROR_GET_FRIENDS_INFO");
			WindowManager.instance.ShowWaitIndicator( false );
		}
		else
		{
			WindowManager.instance.ShowWaitIndicator( true, Utils.SetVectorY( WindowManager.instance.waitIndicator.transform.localPosition, -40 ) );
			textStandBy.Hide( true );
		}
		
		// The first entry is selected, or none if the list is empty. IndexSelectableList then
		// gives every entry its position, which OnSelectGangster compares with
		// _selectedGangsterIndex.
		SelectGangster( 0 );
		IndexSelectableList( _gangsterList );
	}

	void IndexSelectableList( List<SelectableCard> list )
	{
		int index = 0;
		foreach( SelectableCard card in list )
		{
			card.index = index++;
		}
	}
	
	void InitScrollListGangsters()
	{
		// Old containers are freed before the list is sized to the new count, and the view jumps
		// back to the first item.
		scrollList.FreeItems();
		scrollList.Init( _gangsterList.Count );
		scrollList.ScrollToItemIndexInstantly(0);
	}
	
	private void InitContentGangsterList()
	{
		scrollList.gameObject.SetActiveRecursively(true);					

		CreateGangsterList();
		InitScrollListGangsters();
	}
	
	private void InitContentFriends()
	{
		pvtFriends.SetActiveRecursively( true );
		pvtFriendInfo.SetActiveRecursively( true );
		// On the friends tab, the request button is labelled as unfriend.
		buttonSendRequest.SetContentText(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_UNFRIEND_BTN"));

		frameGray.SetHeight( FRAME_GRAY_HEIGHT );
		this.InitContentGangsterList();
		
		// The count reads allocated slots out of the maximum for the player's level, for example
		// 12 of 20.
		int maxNumberOfFriends = GameSpyObject.Instance.FriendsManager.GetMaxNumberOfFriends(GameManager.instance.profile.level);
		int numberOfAllocatedSlots = GameSpyObject.Instance.FriendsManager.GetNumberOfAllocatedSlots();
		textFriendsCount.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_FRIENDS_TOTAL_FRIENDS", numberOfAllocatedSlots, maxNumberOfFriends);
			
		UpdateDataFriend();

		// The new-friends-this-session counter is reset only after the friends content has been
		// built.
		GameSpyObject.Instance.FriendsManager.ResetNumOfNewFriendsThisSession();
	}
	
	private void InitContentMessage()
	{
		pvtMessages.SetActiveRecursively( true );
		frameGray.SetHeight( 200 );
		
		pageMessages.GetMessagesRecords();
	}

	private void InitContentLeaderboards()
	{
		pvtLeaderboards.SetActiveRecursively( true );
		frameGray.SetHeight( 200 );
		pageLeaderboards.SetData( GameManager.instance.pveEvent.GetCurrentEvent() );
	}
	
	private void InitContentSearch()
	{
		// Search starts with no selection, so the detail panel stays hidden until a search result
		// arrives.
		_selectedGangster = null;
		
		pvtFriendInfo.SetActiveRecursively( true );
		
		// The search controls are shown only after the friend list is ready.
		if( GameSpyObject.Instance.FriendsManager.IsFriendListReady() )
		{
			pvtSearch.SetActiveRecursively( true );
		}
		else
		{
			pvtSearch.SetActiveRecursively( false );
		}
		
		frameGray.SetHeight( FRAME_GRAY_HEIGHT );
		pageInviteFriend.SetData();
		// The invite-sent callback is cleared, and search results are routed to
		// OnFriendSearchFinished.
		pageInviteFriend.actionInviteSent = null;
		pageInviteFriend.actionSearchFinished = OnFriendSearchFinished;

		UpdateDataFriend();

		textYourID.gameObject.SetActiveRecursively(true);
		buttonSendRequest.UpdateState();
	}

	void OnFriendSearchFinished( CoopPartner coopPartner )
	{
		// A found player becomes a standalone selection built from their leader card. It is not
		// added to _gangsterList, and the button switches to "send request".
		CardGangster cardGangster = coopPartner.GetLeaderCard();
		_selectedGangster = new SelectableCard(cardGangster);
		_selectedGangster.title = coopPartner.GetPlayerName();
		_selectedGangster.friend = coopPartner;

		UpdateDataFriend();

		textYourID.gameObject.SetActiveRecursively(false);
		buttonSendRequest.SetContentText(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_SEND_REQUEST_BTN"));
	}
	
	private void UpdateDataFriend()
	{
		if( _selectedGangster == null )
		{
			pvtFriendInfo.SetActiveRecursively( false );
		}
		else
		{
			pvtFriendInfo.SetActiveRecursively( true );
			
			CardGangster card = _selectedGangster.card as CardGangster;
			pvtCard.gameObject.SetActiveRecursively( true );
			CardGangsterView popupCard;
			// The card view under pvtCard is reused when present and created only the first time
			// it is needed.
			if( pvtCard.GetChildCount() > 0 )
				popupCard = pvtCard.GetChild(0).GetComponent<CardGangsterView>();
			else
				popupCard = CreatePrefab<CardGangsterView>( "CardGangsterView", pvtCard );
			
			popupCard.SetData( card );
			_gangsterParams.SetData( card );

			// The name, level and last-played texts change only when the selection has a friend;
			// otherwise they keep their previous values.
			if( _selectedGangster.friend != null )
			{
				textFriendName.Text = _selectedGangster.friend.GetPlayerName();
				textFriendLevel.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_STATUS_BAR_LVL", _selectedGangster.friend.GetPlayerLevel());
				textFriendTime.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_FRIENDS_LAST_PLAYED", _selectedGangster.friend.GetLastPlayedStr());
			}
		}
	}
	
	private void RefreshContent()
	{
		textStandBy.Hide( true );

		switch( _curTabPage )
		{
		case TAB_PAGE.FRIENDS:
			buttonTabFriends.SetCurrent( true );
			InitContentFriends();
			break;
		case TAB_PAGE.MESSAGES:
			buttonTabMessages.SetCurrent( true );
			InitContentMessage();
			break;
		case TAB_PAGE.SEARCH:
			buttonTabSearch.SetCurrent( true );
			InitContentSearch();
			break;
		case TAB_PAGE.LEADERBOARDS:
			buttonTabLeaderboards.SetCurrent( true );
			InitContentLeaderboards();
			break;
		}
	}

	void SetTabPage( TAB_PAGE page )
	{
		// The page is stored first because RefreshContent reads _curTabPage to decide what to
		// rebuild.
		_curTabPage = page;

		WindowManager.instance.ShowWaitIndicator( false );
		ActivateAllTabButtons();
		HideAllContent();
		RefreshContent();
	}

	void HideAllContent()
	{	
		// All pages sit under one root, and each InitContent method reactivates its own page
		// afterwards.
		pvtContent.SetActiveRecursively( false );
	}
	
	void ActivateAllTabButtons()
	{
		buttonTabFriends.SetCurrent( false );
		buttonTabMessages.SetCurrent( false );
		buttonTabSearch.SetCurrent( false );
		buttonTabLeaderboards.SetCurrent( false );
	}

	public override void ReleaseData()
	{
		scrollList.FreeItems();
		// The detail card view exists only after a selection was shown, so its presence is checked
		// before it is released.
		if( pvtCard.GetChildCount() > 0 )
		{
			pvtCard.GetChild(0).GetComponent<CardGangsterView>().ReleaseData();
		}
	}
	
	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		// The manager callbacks are detached only while the manager object still exists.
		if( GameSpyObject.Instance != null )
		{
			GameSpyObject.Instance.FriendsManager.actionFriendListChanged = null;
	        GameSpyObject.Instance.MessageManager.actionNewMessagesNumberReceived -= UpdateMessagesNotificator;
			GameSpyObject.Instance.FriendsManager.actionNewFriendAdded -= UpdateNewFriendsNotificator;
		}
		WindowManager.instance.ShowWaitIndicator( false );
		CallAction( ref actionPopupClosed );
	}

	void OnShowMoreSlotPopup()
	{
		Dialogs.OnShowMoreSlotPopup(null);
	}
	
	void OnFilterChange()
	{
		// The filter steps back by one when the swing button's pointer is on the left and forward
		// otherwise. RefreshContent then rebuilds and re-sorts the current tab.
		_filter.ChangeFilter( buttonFilter.ptrOnLeft ? -1 : 1 );
		textFilter.Text = _filter.GetCurFilterName();

		RefreshContent();
	}
	
	CardGangsterView FindCardInList( int index, PageScrollList scrollList )
	{
		// The list index is converted to a slot on the current page; for example, index 7 with a
		// current index of 5 gives item 2. The result is null when that slot holds no item.
		index -= scrollList.GetCurrentIndex();
		IUIListObject item = scrollList.GetItem( index );
		if( item != null )
		{
			CardGangsterView itemContainer = (item as PageListItemContainer).GetComponent<CardGangsterView>();
			if( itemContainer != null )
			{
				return itemContainer;
			}
		}
		
		return null;
	}

	void SetWarnText( string id )
	{
		textWarn.gameObject.SetActiveRecursively( true );
		textWarn.Text = Zenmetor.Localization.Strings.GetString( id );
	}

	void OnRequest()
	{
		// The friends tab always unfriends, and every other tab sends an invite to the current
		// selection.
		if( _curTabPage == TAB_PAGE.FRIENDS )
		{
			Unfriend();
		}
		else
		{
			SendInvite();
		}
	}

	void SendInvite()
	{
		PopupSimple popup = WindowManager.instance.ShowSimplePopup();
		// An invite needs a card; without one, only an error popup with OK is shown. On
		// confirmation, the invite is sent through pageInviteFriend, the selection is cleared and
		// the tab is rebuilt.
		if (_selectedGangster.card == null)
		{
			popup.Init( null, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_SEND_REQUEST_INVALID_CARD_ERROR"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_OK"), null );
		}
		else
		{
			popup.Init( null, Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_FRIENDS_SEND_REQUEST_TO_TITLE", _selectedGangster.title), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_SEND_REQUEST_TO_BTN"),
				() => {
					pageInviteFriend.SendInvite();
					_selectedGangster = null;
					RefreshContent();
					}
				);
		}
		popup.InitCloseButton(null);
	}

	void Unfriend()
	{
		PopupSimple popup = WindowManager.instance.ShowSimplePopup();
		popup.Init( null, Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_FRIENDS_UNFRIEND_TITLE", _selectedGangster.title), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_UNFRIEND_BTN"),
					() => {
						// On confirmation, removal is requested with the friend's identity, recent
						// partners are told the status changed, and the friends tab is rebuilt
						// straight away.
						UserIdentity userIdentity = _selectedGangster.friend.GetUserIdentity();
						GameSpyObject.Instance.FriendsManager.RequestRemoveFriend( userIdentity );
						_profile.recentPartners.UserStatusChanged( userIdentity.uniqueNick );
						InitContentFriends();
					} );
		popup.InitCloseButton(null);
	}
	
	void UpdateMessagesNotificator( int numOfUnreadMessages )
	{
		// Each badge shows the count that its manager event reports.
		buttonTabMessages.SetValue( numOfUnreadMessages );
	}
	
	void UpdateNewFriendsNotificator( int numOfNewFriends )
	{
		buttonTabFriends.SetValue( numOfNewFriends );
	}
}
