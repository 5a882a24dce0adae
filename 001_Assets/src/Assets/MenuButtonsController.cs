/*
 * Manages the main menu button bar. Awake optionally adds plugin buttons for gifting and SessionM,
 * the latter with a badge counting unclaimed achievements, next to the PvP button, and then
 * destroys four fixed buttons. SetData subscribes the counter updates of the hire, gang, friends
 * and map buttons to profile and singleton events and runs a first refresh, and OnDestroy removes
 * those handlers. UpdateSpecialMapButtons keeps a pooled list with one button per enabled special
 * map, reusing, creating or trimming entries on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuButtonsController : MonoHelper {

    public GameObject panelButtons;

    public UIButton buttonGameSpy;
    public UIButton buttonDebug;
    public UIButton buttonPvP;
    public UIButton buttonCheat;
    public MenuButtonView buttonMap;
    public MenuButtonView buttonFight;
    public MenuButtonView buttonGang;
    public MenuButtonView buttonFriends;
    public MenuButtonView buttonHire;
    public MenuButtonView buttonStore;
    public MenuButtonView buttonStuff;
    
    public List<SpecialMapButtonView> buttonsSpecialMap = new List<SpecialMapButtonView>();

    public UIButton buttonBlock;
    public SpecialMapButtonView buttonSpecialMapPrefab;
    
    public GameObject pvtSpecials;
    public GameObject pvtChangeName;
    
    System.Action<DataMap> _actionShowSpecialMapPopup;
    
    SlicedButtonView buttonGifting;
    SlicedButtonView buttonSessionM;
    SlicedButtonView badgeSessionM;
    SpriteText textSessionMCount;
    
    void Awake() {
        
        // The plugin fields stay null when a plugin is unsupported, and later code checks
        // buttonGifting and buttonSessionM for null to skip them.
        buttonGifting = null;
        buttonSessionM = null;
        badgeSessionM = null;
        textSessionMCount = null;
        
        if (Zenmetor.Plugins.AAds.Gifting.Supported) { 
            buttonGifting = (Resources.Load("android/ButtonGifting") as GameObject).GetComponent<SlicedButtonView>();
            // Instantiate clones the loaded prefab, so the parenting and positioning below act on
            // the copy and not on the resource.
            buttonGifting = Instantiate(buttonGifting) as SlicedButtonView;
            buttonGifting.transform.parent = buttonPvP.transform.parent;
            buttonGifting.transform.localPosition = new Vector3(buttonPvP.transform.localPosition.x, -60, buttonPvP.transform.localPosition.z);
            buttonGifting.SetAction(OnGifting);
        }
        
        if (Zenmetor.Plugins.AAds.SessionMFacade.Supported) { 
            buttonSessionM = (Resources.Load("android/ButtonSessionM") as GameObject).GetComponent<SlicedButtonView>();
            buttonSessionM = Instantiate(buttonSessionM) as SlicedButtonView;
            buttonSessionM.transform.parent = buttonPvP.transform.parent;
            buttonSessionM.transform.localPosition = new Vector3(buttonPvP.transform.localPosition.x + 30, -60, buttonPvP.transform.localPosition.z);
            buttonSessionM.SetAction(OnSessionM);
            
            // The badge is not a prefab but an existing scene object found by name, so the scene
            // must contain an active object called BadgeSessionM; it sits at x + 35 with z one
            // lower than the buttons.
            badgeSessionM = GameObject.Find("BadgeSessionM").GetComponent<SlicedButtonView>();
            badgeSessionM.transform.parent = buttonPvP.transform.parent;
            badgeSessionM.transform.localPosition = new Vector3(buttonPvP.transform.localPosition.x + 35, -60, buttonPvP.transform.localPosition.z - 1);
            badgeSessionM.SetAction(OnSessionM);
            
            // On each user info change the badge shows the unclaimed achievement count, looking up
            // the count text by name each time, or hides when the count is 0 or less.
            Zenmetor.Plugins.AAds.SessionMFacade.UserInfoChanged += delegate(object sender, Zenmetor.Plugins.AAds.SessionMUserInfoChangedEventArgs e) {
                Zenmetor.Plugins.AAds.SessionM.UserInfo userInfo = e.UserInfo;
                if( userInfo != null && badgeSessionM != null )
                {
                    if( userInfo.UnclaimedAchievementCount > 0 ){
                        badgeSessionM.SetVisible( true );
                        textSessionMCount = GameObject.Find("TextSessionMCount").GetComponent<SpriteText>();
                        textSessionMCount.Text = userInfo.UnclaimedAchievementCount.ToString();
                    }else{
                        badgeSessionM.SetVisible( false );    
                    }
                }
            };
		}
        
        // These destroys come last because the plugin buttons above read buttonPvP's parent and
        // position; destroying it earlier would leave nothing to place them against.
        DestroyImmediate(buttonGameSpy.gameObject);
        DestroyImmediate(buttonDebug.gameObject);
        DestroyImmediate(buttonPvP.gameObject);
        DestroyImmediate(buttonCheat.gameObject);
    } 
    
    void Start() {
        // Stretches the block button to the full screen width while keeping its height.
        buttonBlock.SetSize(Utils.GetFullscreenWidth(), buttonBlock.height);
    }
    
    public void SetButtonsVisibility(bool visible) {
        panelButtons.SetActiveRecursively(visible);
        buttonMap.SetVisible(visible);
        buttonFight.SetVisible(visible);
        buttonGang.SetVisible(visible);
        buttonFriends.SetVisible(visible);
        buttonHire.SetVisible(visible);
        buttonStore.SetVisible(visible);
        buttonStuff.SetVisible(visible);
        if (buttonGifting != null)
            buttonGifting.SetVisible(visible);
        if (buttonSessionM != null) {
            buttonSessionM.SetVisible(visible);
            
            // The badge first follows visible, then on showing is hidden again if there is no user
            // info or no unclaimed achievement, so it only appears with a count.
            badgeSessionM.SetVisible(visible);
            if (visible) {
                Zenmetor.Plugins.AAds.SessionM.UserInfo userInfo = Zenmetor.Plugins.AAds.SessionMFacade.GetUserInfo();
                if (userInfo == null || userInfo.UnclaimedAchievementCount == 0) {
                    badgeSessionM.SetVisible(false);
                } else {
                    textSessionMCount = GameObject.Find("TextSessionMCount").GetComponent<SpriteText>();
                    textSessionMCount.Text = userInfo.UnclaimedAchievementCount.ToString();    
                }
            }
        }
    }
    
    public void SetData(System.Action<DataMap> actionShowSpecialMapPopup) {
        // Guests get the change name button. The friends counter is only hooked up when the
        // GameSpy object exists.
        if (GameSpyUtils.IsUserAGuest()) {
            ButtonChangeNameShow(true);
        }
        
        GameManager.instance.profile.EventStatusChanged += UpdateHireButton;
        GameManager.instance.profile.actionAddedNewGangsters += UpdateGangButton;
        if (GameSpyObject.Instance != null) {
            GameSpyObject.Instance.friendTabNotificationsChanged += UpdateFriendsButton;
        }
        GameManager.instance.mapNotificationChanged += UpdateMapButton;
        _actionShowSpecialMapPopup = actionShowSpecialMapPopup;
        UpdateData();
    }
    
    public void ButtonChangeNameShow(bool visible) {
        if (visible) {
            // Each true call creates another button under pvtChangeName; false removes every child
            // of that pivot.
            SlicedButtonView button = CreateOnlyPrefab<SlicedButtonView>("ButtonChangeName", pvtChangeName.transform);
            button.SetAction(OnChangeName);
        } else {
            Utils.DestroyAllChildren(pvtChangeName.transform);
        }
    }
    
    void OnChangeName() {
        Dialogs.ShowCreateNamePopup(delegate() {
            // go to messages tab
            MenuManager.instance.GoFriends(TAB_PAGE.MESSAGES);
        });
    }

    public void UpdateSpecialMapButtons() {
        // show active special maps buttons
        float offsetX = 0;
        // Buttons are stacked along the local y axis: offsetX goes into Translate's y argument and
        // drops by offsetY each time, so the first three new buttons sit at 0, -36 and -72. Reused
        // buttons keep their earlier position.
        float offsetY = 36;
        GameManager.instance.OverrideShopConfig();
        int index = 0;
        // Enabling is judged against the time elapsed since the profile's first startup, after the
        // shop config and each special map's data have been overridden.
        System.TimeSpan ts = Utils.GetCurTime() - GameManager.instance.profile.firstStartupTime;
        foreach (CardMap card in GameManager.instance.profile.mapProgress) {
            DataMap data = card.data;
            if (data.special) {
                data.Override();
                if (data.GetEnabledByTime(ts)) {
                    SpecialMapButtonView button;
                    if (buttonsSpecialMap.Count <= index) {
                        button = CreatePrefab<SpecialMapButtonView>(buttonSpecialMapPrefab, pvtSpecials.transform);
                        buttonsSpecialMap.Add(button); 
                        button.transform.Translate(0, offsetX, 0);
                    } else {
                        button = buttonsSpecialMap[index];
                    }
                    // The button gets this method back as a callback, so it can ask for the whole
                    // list to be rebuilt.
                    button.SetData(card, UpdateSpecialMapButtons);
                    button.SetAction(_actionShowSpecialMapPopup);
                    offsetX -= offsetY;
                    index++;
                }
            }
        }
        // destroy left over buttons from last stages, if any
        while (buttonsSpecialMap.Count > index) {
            // Trims from the end, so with three buttons and one enabled map, entries 2 and 1 are
            // removed; entries whose object is already destroyed are only taken out of the list.
            SpecialMapButtonView button = buttonsSpecialMap[buttonsSpecialMap.Count - 1];
            if (button != null) {
                DestroyImmediate(button.gameObject);
            }
            buttonsSpecialMap.RemoveAt(buttonsSpecialMap.Count - 1);
        }
    }
    
    public void UpdateData() {
        UpdateHireButton();
        if (GameSpyObject.Instance != null) {
            // Resets the new message count only when the GameSpy object exists.
            GameSpyObject.Instance.MessageManager.ResetNumOfNewMessages();
        }
        UpdateGangButton(GameManager.instance.profile.GetNewGangstersCount());
        UpdateSpecialMapButtons();
    }

    /// <summary>
    /// Wraps a parameterless action into the button's input delegate so it runs only on TAP events;
    /// a null button or action is ignored.
    /// </summary>
    public void SetButtonDelegate(UIButton button, System.Action del) {
        if (button != null) {
            button.SetInputDelegate(
                delegate(ref POINTER_INFO inf) {
                    if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
                        if (del != null)
                            del();
                    }
                }
            );
        }
    }
    
    void UpdateFriendsButton(string numOfUnreadMessages) {
        buttonFriends.SetValue(numOfUnreadMessages);
    }
    
    void UpdateHireButton() {
        GameManager gm = GameManager.instance;
        // The hire counter is the sum of available packs for the two pack entries packSP and
        // packHC from the consts.
        buttonHire.SetValue(gm.GetAvailablePackCount(GameManager.instance.consts.packSP) + gm.GetAvailablePackCount(GameManager.instance.consts.packHC));
    }
    
    void UpdateGangButton(int count) {
        buttonGang.SetValue(count);
    }
    
    void UpdateMapButton(int count) {
        buttonMap.SetValue(count);
    }

    void OnDestroy() {
        // Each singleton is checked for null first, because it may already be gone when this
        // object is destroyed.
        if (GameManager.instance != null) {
            GameManager.instance.profile.EventStatusChanged -= UpdateHireButton;
            GameManager.instance.profile.actionAddedNewGangsters -= UpdateGangButton;
            GameManager.instance.mapNotificationChanged -= UpdateMapButton;
        }
        if (GameSpyObject.Instance != null) {
            GameSpyObject.Instance.friendTabNotificationsChanged -= UpdateFriendsButton;
        }
    }
    
    void OnGifting() {
        Zenmetor.Plugins.AAds.Gifting.Launch();
    }

    void OnSessionM() {
        Zenmetor.Plugins.AAds.SessionMFacade.LaunchPortal();
    }

}
