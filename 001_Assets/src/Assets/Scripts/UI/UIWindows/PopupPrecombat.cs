/*
 * Shows the deck about to fight a house's current combat: title, number of waves, energy cost and
 * a scroll list of the player's deck with a short parameter panel on each card. SetData stores the
 * house, combat and optional co-op partner, then rebuilds the list from profile.gangsterDeck. The
 * last slot is the partner's and is labelled friend or explorer. Selecting the card in slot 4
 * closes the window, while Fight checks deck power and switches the game to the combat state.
 */
using System.Collections.Generic;
using Zenmetor.Localization;

public class PopupPrecombat : WindowBackground
{
	public UnityEngine.GameObject pvtContent;
	public SpriteText textFriendLabel;
	public UnityEngine.Transform pvtDeckStats;
	public System.Action actionPopupClosed;
	public SlicedSprite frameGray;
	public SpriteText textTitle;
	public SpriteText textNumberOfWaves;
	public SpriteText textEnergy;
	public SlicedButtonView buttonFight;
	public PageScrollList scrollListDeck;
	public UnityEngine.GameObject addCardPrefab;
	public GangsterShortParams gangsterShortParamsPrefab;
	
	private CardHouse                   _card;
	private DataCombat                  _combat;
	private CoopPartner                 _partner;
	private List<SelectableCard>        _gangstersList = new List<SelectableCard>();
	public string defaultHouseId = string.Empty;
	
	void Awake()
	{
		scrollListDeck.EventFillData = EventFillDeck;
		scrollListDeck.EventFreeData = EventFreeDeck;
		
		buttonFight.SetAction(OnFight);
	}
	
	/// <summary>
	/// With a defaultHouseId, the window sets itself up from that row of the "Districts.xls" table
	/// with no partner. Otherwise SetData must already have run, because the ad placement name
	/// below reads _combat.id.
	/// </summary>
	void Start()
	{
		frameGray.SetWidth(Utils.GetUICameraWidth());
		if(defaultHouseId != string.Empty)
		{
			CardHouse card = new CardHouse();
			DataBuilding data = new DataBuilding();
			GameManager.instance.config.FindTable("Districts.xls", 0).FillObject(data, defaultHouseId);
			card.Init(data, defaultHouseId);
			SetData(card, null);
		}
		
		GameManager.instance.ShowPlayhaven("premission_" + _combat.id, true);
	}
	
	public void SetData(CardHouse card, CoopPartner partner)
	{
		_card = card;
		_combat = _card.GetCurrentCombat();
		_partner = partner;
		textTitle.Text = Strings.GetString(card.GetCurrentCombat().name);
		textNumberOfWaves.Text = Strings.GetStringFormat("IDS_TEXTS_PRECOMBAT_NUMBER_OF_WAVES", _combat.waveNumber);
		textEnergy.Text = Strings.GetStringFormat("IDS_TEXTS_PRECOMBAT_ENERGY_COST", _combat.energy);
		RefreshContent();

        if (partner != null && partner.GetRelation() == Relation.EXPLORER)
        {
            textFriendLabel.SetColor(Consts.COLOR_TEXT_PARTNER_EXPLORER);
            textFriendLabel.Text = Strings.GetString("IDS_TEXTS_EXPLORER");
        }
        else
        {
            textFriendLabel.SetColor(Consts.COLOR_TEXT_PARTNER_FRIEND);
            textFriendLabel.Text = Strings.GetString("IDS_TEXTS_FRIEND");
        }
	}

	/// <summary>
	/// Attaches a short parameter panel to every card view the scroll list currently holds. Missing
	/// views are skipped. The first and last slots get the second flag set, and the partner mark
	/// goes only to the last slot when the partner is an explorer.
	/// </summary>
	private void SetDeckParams(GangsterDeck deck)
	{
		for (int i = 0; i < _gangstersList.Count; i++)
		{
			CardGangsterView card = scrollListDeck.FindItemByIndex<CardGangsterView>(i);
			if(card != null)
			{
				bool hasPartner = ( (i == (_gangstersList.Count-1)) && _partner != null && _partner.GetRelation() == Relation.EXPLORER);
				GangsterShortParams gp = CreateOnlyPrefab<GangsterShortParams>(gangsterShortParamsPrefab, card.pvtAdditionalInfo);
				gp.SetData(card.card, (i == 0) || (i == (_gangstersList.Count-1)), false, hasPartner);
			}
		}
	}

	
	private void RefreshContent()
	{
		CreateGangstersList();
		InitScrollListDeck();
		SetDeckParams(GameManager.instance.profile.gangsterDeck);	
	}
	
	private void CreateGangstersList()
	{
		_gangstersList.Clear();
		// The list holds one SelectableCard per deck slot in deck order, so list index i matches
		// gangsterDeck[i].
		for (int i = 0; i < GameManager.instance.profile.gangsterDeck.Length(); i++)
		{
			_gangstersList.Add(new SelectableCard(GameManager.instance.profile.gangsterDeck[i]));
		}
	}
	
	/// <summary>
	/// After centering, item 0 is moved 10 units left and item 4 is moved 10 units right. Because
	/// of this, the deck must have at least five slots.
	/// </summary>
	private void InitScrollListDeck()
	{
		scrollListDeck.FreeItems();
		scrollListDeck.Init(_gangstersList.Count);
		scrollListDeck.ScrollToItemIndexInstantly(0);
		scrollListDeck.CenterItems();
		scrollListDeck.GetItem(0).transform.Translate(-10, 0, 0);
		scrollListDeck.GetItem(4).transform.Translate(10, 0, 0);
	}
	
	private void EventFillDeck(IUIObject container, int index)
	{
		CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		card.SetData(_gangstersList[index]);
		card.actionSelect = OnSelectDeckGangster;
		// Every card except the last (the partner slot) rebuilds the whole window when its
		// favourite state changes.
		if (index < (_gangstersList.Count - 1))
		{
			card.actionRefreshFav = RefreshContent;
		}
	}
	
	private void EventFreeDeck(IUIObject container, int index)
	{
		if (container.gameObject.GetComponent<CardGangsterView>())
		{
		  CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		  card.ReleaseData();
		}
	}

	public override void ReleaseData()
	{
		scrollListDeck.FreeItems();
	}
	
	public override void Preload()
	{
		
	}

	/// <summary>
	/// Searches the scroll list's items in order and returns the first view holding the same card
	/// object. A null card returns null without searching.
	/// </summary>
	private CardGangsterView FindCardInList(Card card, PageScrollList scrollList)
	{
		if (card != null)
		{
			int count = scrollList.Count;
			for (int i = 0; i < count; i++)
			{
				PageListItemContainer item = scrollList.GetItem(i) as PageListItemContainer;
				CardGangsterView cardView = item.GetComponent<CardGangsterView>();
				if (cardView != null && cardView.card == card)
				{
					return cardView;
				}
			}
		}

        return null;
	}
	
	/// <summary>
	/// Index 4 is the slot PopupPartnersList fills on accept, so tapping the partner card closes
	/// this window.
	/// </summary>
	private void OnSelectDeckGangster(CardGangsterView selectedCard)
	{
		if (_gangstersList[4].card == (selectedCard.card as CardGangster))
		{
			Close();
		}
	}
	
	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		CallAction(ref actionPopupClosed);
	}
	
	/// <summary>
	/// A negative deck power shows a message and stays on this window. Otherwise the close callback
	/// is cleared first, so leaving for combat does not fire it, and the combat is set up as PVE
	/// with the chosen partner.
	/// </summary>
	public void OnFight()
	{
		if (GameManager.instance.profile.gangsterDeck.GetDeckPower() < 0)
		{
			PopupSimple popup = WindowManager.instance.ShowSimplePopup();
			popup.Init(string.Empty, Strings.GetString("IDS_TEXTS_PRECOMBAT_REQUIRED_POWER"), Strings.GetString("IDS_TEXTS_BTN_OK"), null);
			return;
		}
		actionPopupClosed = null;
        CombatRules.InitFutureCombat(_card, CombatRules.CombatMode.PVE, _partner);
		GameManager.instance.GoToState(GameManager.State.COMBAT);
		Tutorial.FinishFunctionIfExist("ShowTip");
	}
};
