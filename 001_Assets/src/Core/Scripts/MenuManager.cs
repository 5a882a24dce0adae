/*
 * Drives the main menu: Awake wires the status-bar and menu-button callbacks, and each command
 * then opens one popup at a time through WindowManager. A command that opens a popup first calls
 * ShowPopupPrepare, which closes open windows and turns off the map camera and multitouch. It then
 * registers OnPopupClosed, which restores those, sets the highlighted button and refreshes menu
 * data. Several commands first check the profile for gang overflow and open the gangsters popup
 * instead. Update maps the hardware back key to the status bar's back or cancel action, or to an
 * exit prompt when no window is open.
 */
using System;
using UnityEngine;

public class MenuManager : MonoHelper
{
	/// <summary>
	/// Filled on first access by the instance getter.
	/// </summary>
	private static MenuManager _instance = null;
	/// <summary>
	/// Flipped by OnController on each tap so the panel toggles between shown and hidden.
	/// </summary>
	private bool isPGSPanelShown = false;

	public MenuButtonsController menuButtons { get { return _menuButtonsController; } }
	/// <summary>
	/// Searches the scene on first access and caches the result; while no MenuManager exists it
	/// stays null and the search repeats on the next access.
	/// </summary>
	public static MenuManager instance { get {
		if (_instance == null) {
			_instance = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		}
		return _instance; } }
	public StatusBar statusBar { get { return _statusBar; } }
	public bool isStarted;

	/// <summary>
	/// Set true by GoMap and false by the gang, hire, more, friends, bank, district and
	/// fight-progress commands.
	/// </summary>
	public bool viewingMap = false;

	public MenuButtonsController menuButtonsPrefab;
	public StatusBar statusBarPrefab;
	
	public Material monoRailStationMaterial;
	public AnimationClip acEnvTextureShift;

	private MenuButtonsController _menuButtonsController;
	private StatusBar _statusBar;
	private Camera _uiCamera;
	private Camera _mapCamera;
	private GameManager _gameManager;
	private PlayerProfile _profile;
	private MenuButtonView _curActiveButton;
	/// <summary>
	/// Holds a one-bit mask, not a layer index, so it can be OR-ed into or cleared from a camera
	/// culling mask.
	/// </summary>
	private int			_uiMapLayer;

	#region Commands

	private void Awake()
	{
		// Without a GameManager object the rest of setup is skipped, leaving the controllers unset
		// and isStarted false.
		if (GameObject.Find("GameManager") == null) {
			return;
		}
		
		_uiMapLayer	= 1 << LayerMask.NameToLayer("UIMap");
		
		Input.multiTouchEnabled = true;
		_gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		_profile = _gameManager.profile;

		// Both prefabs are instantiated before any callback is assigned, because every assignment
		// below goes through these instances.
		_menuButtonsController = CreatePrefab<MenuButtonsController>(menuButtonsPrefab);
		_statusBar = CreatePrefab<StatusBar>(statusBarPrefab);
		_statusBar.actionBank = GoBank;
		_statusBar.actionBack = OnBack;
		_statusBar.actionGoogle = OnGoogle;
		_statusBar.actionController = OnController;
		_statusBar.actionAchievement = OnAchievement;
		_statusBar.actionLeaderboard = OnLeaderboard;

		// Gives the buttons controller a way to open special map popups through
		// ShowSpecialMapPopup.
		_menuButtonsController.SetData(ShowSpecialMapPopup);
		_menuButtonsController.buttonMap.SetAction(GoMap);
		_menuButtonsController.buttonFight.SetAction(GoProgressDistrict);
		_menuButtonsController.buttonGang.SetAction(GoGang);
		_menuButtonsController.buttonFriends.SetAction(GoFriends);
		_menuButtonsController.buttonHire.SetAction(GoHire);
		_menuButtonsController.buttonStore.SetAction(GoBank);
		_menuButtonsController.buttonStuff.SetAction(GoMore);
		_curActiveButton = null;
		_menuButtonsController.SetButtonDelegate(_menuButtonsController.buttonPvP, GoPvP);
		_menuButtonsController.SetButtonDelegate(_menuButtonsController.buttonGameSpy, GoCreateUser);
		_menuButtonsController.SetButtonDelegate(_menuButtonsController.buttonDebug, GoDebug);
		
		// Preloads the popups that the commands below show.
		WindowManager.instance.PreloadWindow("PopupSimple");
		WindowManager.instance.PreloadWindow("PopupGangsters");
		WindowManager.instance.PreloadWindow("PopupBank");
		WindowManager.instance.PreloadWindow("PopupPrecombat");
		WindowManager.instance.PreloadWindow("PopupPartnersList");
		WindowManager.instance.PreloadWindow("PopupHire");
		WindowManager.instance.PreloadWindow("PopupFriends");
		WindowManager.instance.PreloadWindow("PopupMapProgression");

		// Controls are made visible before CheckMustOpenWindows, which may immediately open a
		// gang, post-combat or overflow popup at startup.
		ShowMenuControlsVisibility(true);
		CheckMustOpenWindows();

		isStarted = true;
		
		if (GameManager.instance.delayTapjoyReward)
		{
			Zenmetor.Plugins.AAds.SponsorPay.QueryRewards();
			GameManager.instance.delayTapjoyReward = true;
		}
	}
	    
	/// <summary>
	/// Returns true after opening the gangsters popup on its ALL tab when the profile reports
	/// overflow, so callers return instead of doing their own navigation.
	/// </summary>
	private bool CheckGangOverflow()
	{
		if (_profile.CheckGangOverflow()) {
			GoGangAtPage(TAB_PAGE.ALL);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Common setup before a menu popup. It closes any open windows so only the new one remains,
	/// shows the back button, turns off the status bar block, the map camera and multitouch.
	/// OnPopupClosed reverses each of these.
	/// </summary>
	private void ShowPopupPrepare()
	{
		if (WindowManager.instance.OpenedWindowCount() > 0) {
			WindowManager.instance.CloseAllOpenedWindows();
		}
		_statusBar.SetButtonBackVisibility(true);
		_statusBar.EnableBlock(false);
		MapCameraSwitch(false);
		Input.multiTouchEnabled = false;
	}
	
	/// <summary>
	/// The UI camera is looked up through FindComponent. Only the UIMap layer is toggled in its
	/// culling mask, and the menu buttons are shown or hidden to match.
	/// </summary>
	public void ShowMenuControlsVisibility(bool visible)
	{
		FindComponent(ref _uiCamera, "UICamera");
		
		if ( _uiCamera != null )
		{
			// Other bits are kept. With mask 0101 and layer bit 0100, hiding gives 0001 and
			// showing restores 0101.
			_uiCamera.cullingMask = visible ? _uiCamera.cullingMask | _uiMapLayer : _uiCamera.cullingMask & ~_uiMapLayer;
		}
		
		_menuButtonsController.SetButtonsVisibility(visible);
	}
	
	private void MapCameraSwitch(bool on)
	{
		FindComponent (ref _mapCamera, "MapCamera");
		if (_mapCamera != null) {
			_mapCamera.enabled = on;
		}
	}
	
	/// <summary>
	/// Close callback for menu popups. It restores what ShowPopupPrepare turned off, then
	/// highlights the map button when the current map is global and the fight button otherwise, and
	/// finishes with Refresh.
	/// </summary>
	private void OnPopupClosed()
	{
		MapCameraSwitch(true);
		_statusBar.UpdateButtonBack();
		_statusBar.EnableBlock(true);
		// The highlight is cleared here when no window remains, but the branch below sets it
		// again, so the map or fight button always ends up highlighted.
		if (WindowManager.instance.OpenedWindowCount() == 0) {
			SetActiveButton(null);
		}
		
		Input.multiTouchEnabled	= true;
		
		if (GameManager.instance.IsCurrentMapGlobal()) {
			SetActiveButton(_menuButtonsController.buttonMap);
		} else {
			SetActiveButton(_menuButtonsController.buttonFight);
		}
		Refresh();
	}

	/// <summary>
	/// Updates button data and the back button, then asks the purchase and ads plugins to query
	/// owned items and rewards.
	/// </summary>
	public void Refresh() {
		_menuButtonsController.UpdateData();
		_statusBar.UpdateButtonBack();
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
		Zenmetor.Plugins.AAds.SponsorPay.QueryRewards();
	}

	/// <summary>
	/// Used for the post-combat popup, so pending gang or overflow windows are checked again once
	/// it closes.
	/// </summary>
	private void OnPopupClosedCheckRewards()
	{
		OnPopupClosed();
		CheckMustOpenWindows();
	}

	/// <summary>
	/// Opens at most one pending window, by priority: a requested gang view, then a stored combat
	/// result, otherwise the overflow check.
	/// </summary>
	public void CheckMustOpenWindows() {

		var combat = GameManager.instance.profile.combatResult;
		
		if(GameManager.instance.needShowGang)
		{
			GoGang();
			// The flag is cleared after GoGang so one request shows the gang popup once.
			GameManager.instance.needShowGang = false;
		}
		else if (combat != null)
		{
			ShowPostCombat();
		}
		else
		{
			//gangs overload
			CheckGangOverflow();
		}
	}

	/// <summary>
	/// Re-enables the previous highlighted button and disables the new one, so at most one button
	/// looks current; passing null only clears it.
	/// </summary>
	private void SetActiveButton(MenuButtonView button) {
		if (_curActiveButton != null)
			_curActiveButton.SetEnable(true);
		_curActiveButton = button;
		if (_curActiveButton != null)
			_curActiveButton.SetEnable(false);
	}

	/// <summary>
	/// Closing goes through OnPopupClosedCheckRewards so further pending windows are checked.
	/// </summary>
	private void ShowPostCombat()
	{
		ShowPopupPrepare();
		PopupPostCombat pu = WindowManager.instance.ShowWindow<PopupPostCombat>("PopupPostCombat");
		pu.SetData();
		pu.actionPopupClosed = OnPopupClosedCheckRewards;
	}
	#endregion

	#region Commands

	/// <summary>
	/// Opens the HAND tab without the overflow check, which would itself open this same popup.
	/// </summary>
	public void GoGang()
	{
		GoGangAtPage(TAB_PAGE.HAND);
		viewingMap	= false;
	}
	
	/// <summary>
	/// Shared by the gang button (HAND tab) and by CheckGangOverflow (ALL tab).
	/// </summary>
	public void GoGangAtPage(TAB_PAGE page)
	{
		ShowPopupPrepare();
		SetActiveButton(_menuButtonsController.buttonGang);
		PopupGangsters pu = WindowManager.instance.ShowWindow<PopupGangsters>("PopupGangsters");
		pu.SetData(page);
		pu.actionPopupClosed = OnPopupClosed;
	}
	
	/// <summary>
	/// The overflow check comes first. Then the "store_launch" placement and, on supported devices,
	/// a wallet notification are shown before the hire popup opens.
	/// </summary>
	public void GoHire()
	{
		if (CheckGangOverflow()) {
			return;
		}
		
		viewingMap = false;
		
		_gameManager.ShowPlayhaven("store_launch", true);
		
		if (GWalletHelper.IsDeviceSupported())
		{
			GWalletHelper.ShowNotification("STORE");
		}
		
		ShowPopupPrepare();
		SetActiveButton(_menuButtonsController.buttonHire);
		PopupHire pu = WindowManager.instance.ShowWindow<PopupHire>("PopupHire");
		pu.SetData();
		pu.actionPopupClosed = OnPopupClosed;
	}
	
	public void GoMore()
	{
		if (CheckGangOverflow()) {
			return;
		}
		viewingMap = false;
		
		ShowPopupPrepare();
		SetActiveButton(_menuButtonsController.buttonStuff);
		PopupMore pu = WindowManager.instance.ShowWindow<PopupMore>("PopupMore");
		pu.SetData();

		// On this build type the more-games button is hidden and the privacy button is moved to
		// world x = 0.
		if(AJavaTools.Properties.IsBuildTStore()){
			pu.buttonMoreGames.SetVisible(false);
			Vector3 pos = pu.buttonPrivacyTerms.transform.position;
			pos.x = 0;
			pu.buttonPrivacyTerms.transform.position = pos;
		}

		pu.actionPopupClosed = OnPopupClosed;
	}

	/// <summary>
	/// A progression popup that is already shown is reused after releasing its old data, instead of
	/// being stacked a second time. ShowPopupPrepare is not called here, so other windows and the
	/// map camera stay as they are.
	/// </summary>
	public void ShowMapProgress(string mapName) {
		_statusBar.SetButtonBackVisibility (true);
		GameObject popup = WindowManager.instance.GetShownWindow("PopupMapProgression");
		PopupMapProgression pp;
		if (popup == null) {
			pp = WindowManager.instance.ShowWindow<PopupMapProgression>("PopupMapProgression");
		} else {
			pp = popup.GetComponent<PopupMapProgression>();
			pp.ReleaseData();
		}
		pp.SetData(GameManager.instance.profile.mapProgress[mapName]);
		pp.actionPopupClosed = OnPopupClosed;
	}
	
	/// <summary>
	/// viewingMap is cleared after the call, even when the overflow check redirected to the gang
	/// popup.
	/// </summary>
	public void GoFriends()
	{
		GoFriends(TAB_PAGE.FRIENDS);
		viewingMap = false;
	}


	public void GoFriends(TAB_PAGE tab)
	{
		if (CheckGangOverflow()) {
			return;
		}

		// Guests must create a name first. The callback reopens friends through the singleton on
		// the MESSAGES tab, whatever tab was asked for.
		if (GameSpyUtils.IsUserAGuest() == true )
		{
			Dialogs.ShowCreateNamePopup(() => instance.GoFriends(TAB_PAGE.MESSAGES) );
		}
		else
		{
			ShowPopupPrepare();
			SetActiveButton(_menuButtonsController.buttonFriends);
			PopupFriends pu = WindowManager.instance.ShowWindow<PopupFriends>("PopupFriends");
			pu.SetData(tab);
			pu.actionPopupClosed = OnPopupClosed;
		}
	}
	
	/// <summary>
	/// Unlike most commands, this checks the network popup rather than gang overflow, and returns
	/// when Dialogs.DisableNetworkPopup reports true.
	/// </summary>
	public void GoBank() {
		if (Dialogs.DisableNetworkPopup())
		{
			return;
		}
		
		viewingMap = false;
		
		_gameManager.ShowPlayhaven("bank_launch", true);
		
		if (GWalletHelper.IsDeviceSupported())
		{
			GWalletHelper.ShowNotification("BANK");
		}

		// The shop config is overridden before the bank popup is created and filled.
		GameManager.instance.OverrideShopConfig();

		ShowPopupPrepare();
		SetActiveButton(_menuButtonsController.buttonStore);
		PopupBank pu = WindowManager.instance.ShowWindow<PopupBank>("PopupBank");
		pu.SetData();
		pu.actionPopupClosed = OnPopupClosed;
	}

	public void GoMap()
	{

		if(CheckGangOverflow()){
			return;
		}
		viewingMap = true;

		GoGlobalMap();
	}
	
	public void GoLeaderboards()
	{
	}

	/// <summary>
	/// Closes only the top window when any are open; otherwise it returns to the global map.
	/// </summary>
	private void OnBack()
	{

		if(CheckGangOverflow()){
			return;
		}

		if (WindowManager.instance.OpenedWindowCount() > 0) {
			WindowManager.instance.CloseCurWindow();
		} else {
			GoGlobalMap();
		}
	}

	/// <summary>
	/// Has no prepare step or close callback, so the mini bank opens over whatever is already
	/// shown.
	/// </summary>
	public void GoBankMini(Money money)
	{
		PopupBankMini bm = WindowManager.instance.ShowWindow<PopupBankMini>("PopupBankMini");
		bm.SetData (money);
	}

	/// <summary>
	/// Closes all windows, then switches map only when the current one is not global. The switch
	/// runs prepare, map change and close handling in sequence, so the status bar, camera and
	/// highlight end up restored.
	/// </summary>
	public void GoGlobalMap()
	{
		if( WindowManager.instance.OpenedWindowCount() > 0 )
		{
			WindowManager.instance.CloseAllOpenedWindows( true );
		}
		
		if ( ! _gameManager.IsCurrentMapGlobal() )
		{
			ShowPopupPrepare();
			SetActiveButton(_menuButtonsController.buttonMap);
			_gameManager.SetCurrentMap ("MapGlobal");
			_gameManager.GoToState (GameManager.State.MAP_DISTRICT);
			// Called directly because no popup was shown: it re-enables the map camera and
			// highlights the map button.
			OnPopupClosed ();
		}
	}
	
	/// <summary>
	/// Opens the profile's progress map as a district. When the profile returns none nothing opens,
	/// but the tutorial tip step is still finished.
	/// </summary>
	private void GoProgressDistrict()
	{
		
		if(CheckGangOverflow()){
			return;
		}
		viewingMap = false;

		CardMap card = GameManager.instance.profile.GetProgressMap();
		if (card != null)
		{
			GoDistrict(card);
		}
		Tutorial.FinishFunctionIfExist("ShowTip");
	}
	
	/// <summary>
	/// Follows the same prepare, set-map, state-change and close sequence as GoGlobalMap, using the
	/// given card's map.
	/// </summary>
	public void GoDistrict (CardMap card) {
		ShowPopupPrepare();
		viewingMap = false;
		_gameManager.SetCurrentMap (card);
		_gameManager.GoToState (GameManager.State.MAP_DISTRICT);
		OnPopupClosed();
	}
	
	/// <summary>
	/// data.specialEvo selects which of the two popups opens; both invade actions lead to
	/// GoSpecialDistrict.
	/// </summary>
	public void ShowSpecialMapPopup(DataMap data)
	{
		if (data.specialEvo) {
			PopupSpecialEvoMap sm = WindowManager.instance.ShowWindow<PopupSpecialEvoMap>("PopupSpecialEvoMap");
			sm.SetData(data);
			sm.actionInvade = GoSpecialDistrict;
		} else {
			PopupSpecialMap sm = WindowManager.instance.ShowWindow<PopupSpecialMap>("PopupSpecialMap");
			sm.SetData(data);
			sm.actionInvade = GoSpecialDistrict;
		}
	}
	
	public void GoSpecialDistrict(DataMap data)
	{
		ShowPopupPrepare();
		GameManager.instance.SetCurrentMap (data.id);
		GameManager.instance.GoToState(GameManager.State.MAP_DISTRICT);
		OnPopupClosed ();
	}

	private void GoCreateUser()
	{
		PopupConnection pu = WindowManager.instance.ShowWindow<PopupConnection>("PopupConnection");
		pu.LargeWidth = true;
		pu.SetData();
	}

	private void GoPvP()
	{
	}

	/// <summary>
	/// Queues seven PopupScrollable variants that cover empty titles, empty text, two-button and
	/// close-button-only setups.
	/// </summary>
	private void GoDebug()
	{
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init("Title", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HELP"), "Ok", null, "Ok", null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init(string.Empty, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_ABOUT"), "Ok", null, "Ok", null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init("The title", "hjdjsfhjkdshf  dsfjsdh jkfh dsf hsdjkfh jsdf  dsfjhsd fhsd", "Ok", null, "Ok", null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init("The title", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_ABOUT"), "Ok", null, "Ok", null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init("The title", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_ABOUT"));
			ps.InitCloseButton(null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init(string.Empty, "jdsfkld kfjdskfkljdsk  fjskldjfk dsklfjkdsj fg dfgdfgdfg", "Ok", null);
		});	
		WindowManager.instance.AddWindowToQueue (() => {
			PopupScrollable ps = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");
			ps.Init("Title", string.Empty, "Ok", null);
		});		
	}

	/// <summary>
	/// Opens the partners list for the house card and starts the tutorial's initiative part for
	/// that card.
	/// </summary>
	public void GoFight(CardHouse card) {

		if(CheckGangOverflow()){
			return;
		}
		
		ShowPopupPrepare();
		PopupPartnersList pu = WindowManager.instance.ShowWindow<PopupPartnersList>("PopupPartnersList");
		pu.SetData(card);
		pu.actionPopupClosed = OnPopupClosed;
		Tutorial.TriggerStartInitiativePart(card);
	}

	#endregion

	private void OnGoogle(){
		Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
	}

	private void OnController(){
		isPGSPanelShown = !isPGSPanelShown;
		_statusBar.TogglePGSPanel(isPGSPanelShown);
	}

	/// <summary>
	/// The build type decides which social plugin shows achievements; OnLeaderboard below does the
	/// same for leaderboards.
	/// </summary>
	private void OnAchievement(){
		if(AJavaTools.Properties.IsBuildAmazon()){
			Zenmetor.Plugins.ASocial.Amazon.ShowAchievements();
		}else{
			Zenmetor.Plugins.ASocial.PlayGameServices.ShowAchievements();
		}
	}
	
	private void OnLeaderboard(){
		if(AJavaTools.Properties.IsBuildAmazon()){
			Zenmetor.Plugins.ASocial.Amazon.ShowLeaderBoards();
		}else{
			Zenmetor.Plugins.ASocial.PlayGameServices.ShowLeaderboards();
		}
	}

	private void Update()
	{
		// The back key is handled only when the tutorial step is empty. backKeyIsHandled is set
		// only in the branches that act.
		if ( GameManager.instance.IsBackKeyPressed(true) == true && GameManager.instance.profile.Tutorialstep == string.Empty ) 
		{
			if ( _statusBar.buttonBack.gameObject.active == true || _statusBar.buttonCancel.gameObject.active == true )
			{
				WindowBase curWindow = null;
				if ( WindowManager.instance.GetCurWindow() != null ) {
					curWindow = WindowManager.instance.GetCurWindow().GetComponent<WindowBase>();
				}
				
				// Acts only with no current window or a background one. Back takes priority over
				// cancel when both buttons are visible.
				if ( curWindow == null || curWindow.IsBackground() )
				{
					if ( _statusBar.buttonBack.gameObject.active == true )
					{
						OnBack();
					}
					else if ( _statusBar.buttonCancel.gameObject.active == true )
					{
						_statusBar.buttonCancel.action();
					}
					
					GameManager.instance.backKeyIsHandled = true;
				}
			}
			else if ( WindowManager.instance.OpenedWindowCount() == 0 )
			{
				//Ask for exit app
				MenuManager.ShowExitPrompt();
				// Reached when neither back nor cancel is visible and no window is open.
				GameManager.instance.backKeyIsHandled = true;
			}
		}
	}
	
	/// <summary>
	/// Static so it can be called without an instance. The Z value is raised to the combat GUI's
	/// above-all distance, so the prompt shows over everything. Exit quits the application and
	/// Cancel runs OnCancel, which may be null.
	/// </summary>
	public static void ShowExitPrompt(Action OnCancel = null)
	{
		PopupSimple exitPop = WindowManager.instance.ShowSimplePopup();
		WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
		if(exitPop != null)
		{
			exitPop.Init(
				AJavaTools.UI.GetString("exit_prompt_title"),
				AJavaTools.UI.GetString("exit_prompt_message"),
				AJavaTools.UI.GetString("exit_prompt_button_exit"),
				() => {GameManager.instance.QuitApplicaiton();},
				AJavaTools.UI.GetString("exit_prompt_button_cancel"),
				OnCancel);
		}
	}

}
