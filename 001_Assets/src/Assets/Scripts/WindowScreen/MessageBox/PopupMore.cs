/*
 * Runs the settings popup with four tabs: settings, about, credits and help. Awake builds a single
 * list item from the help prefab, and the text tabs reuse it: InitContentHelp sets the text,
 * resizes the frame to fit, and re-adds the item to the scroll list. On the about tab, taps on the
 * two info buttons build up a sequence. When it equals STR_RG, extra build and configuration
 * details are toggled into the about text. Closing the popup saves preferences.
 */
using System;
using UnityEngine;
using static AJavaTools;
using Zenmetor.UnityBuildSystem;
using Zenmetor.Localization;
using Zenmetor.DynamicContentPipeline;

public class PopupMore : WindowBackground
{
    public Action actionPopupClosed;

    public TabButtonView buttonTabSettings;
    public TabButtonView buttonTabAbout;
    public TabButtonView buttonTabCredits;
    public TabButtonView buttonTabHelp;

    public SlicedSprite frameGray;
    public SlicedSprite frameGrayForeground;
    public GameObject pvtContent;
    public GameObject pvtHelp;
    public GameObject pvtSettings;
    public UIScrollList scrollList;

    public UIButton buttonInfoLeft;
    public UIButton buttonInfoRight;
    public GameObject pvtInfoButtons;
    public GameObject helpPrefab;

    private PlayerProfile _profile;
    private GameManager _gameManager;
    private TAB_PAGE _curTabPage;
    private SpriteText _text;
    private SlicedSprite _frame;
    private UIListItemContainer _container;
    private bool _showTags;
    private string _strInfo;

    /// <summary>
    /// Target tap sequence, compared against the last characters of the tapped collider names.
    /// </summary>
    private const string STR_RG = "1211221";

    public Settings settings;
    public const float CONTENT_OFFSET = 12f;
    public const float FRAME_OFFSET = 20f;

    public SlicedButtonView buttonPN;
    public SlicedButtonView buttonPrivacyTerms;
    public SlicedButtonView buttonMoreGames;

    public SpriteText textNickname;
    public SpriteText textToken;

    private void Awake()
    {
        buttonTabSettings.SetAction(SetTabPage, TAB_PAGE.SETTINGS);
        buttonTabAbout.SetAction(SetTabPage, TAB_PAGE.ABOUT);
        buttonTabCredits.SetAction(SetTabPage, TAB_PAGE.CREDITS);
        buttonTabHelp.SetAction(SetTabPage, TAB_PAGE.HELP);

        buttonInfoLeft.SetInputDelegate(OnInfo);
        buttonInfoRight.SetInputDelegate(OnInfo);

        buttonPrivacyTerms.SetAction(Helpers.OnPrivacyTerms);
        buttonMoreGames.SetAction(Helpers.OnMoreGames);

        GameObject listContainer = new GameObject("Container");
        _container = listContainer.AddComponent<UIListItemContainer>();

        GameObject helpInst = CreatePrefab(helpPrefab, _container.transform);
        _frame = helpInst.GetComponent<SlicedSprite>();
        _text = helpInst.GetComponentInChildren<SpriteText>();
        // Text wraps inside the frame: the frame is the camera width less FRAME_OFFSET, and the
        // text is a further CONTENT_OFFSET narrower.
        _text.maxWidth = Utils.GetUICameraWidth() - FRAME_OFFSET - CONTENT_OFFSET;
        _frame.SetWidth(Utils.GetUICameraWidth() - FRAME_OFFSET);

        scrollList.viewableArea.x = Utils.GetUICameraWidth() - FRAME_OFFSET - CONTENT_OFFSET;
        scrollList.AddItem(_container);

        _showTags = false;
    }

    private void Start()
    {
        frameGray.SetWidth(Utils.GetUICameraWidth());
        frameGrayForeground.SetWidth(Utils.GetUICameraWidth());

        // Relies on SetData having assigned _gameManager before Start runs; later name changes
        // redraw the nickname and token.
        _gameManager.userNameChanged = SetNameAndToken;
    }

    public override void SetData()
    {
        _gameManager = GameManager.instance;
        _profile = _gameManager.profile;

        Utils.CenterTabButtons(new[] { buttonTabSettings, buttonTabAbout, buttonTabHelp, buttonTabCredits });
        SetTabPage(TAB_PAGE.SETTINGS);
    }

    private void InitContentHelp(string text, SpriteText.Alignment_Type alignment)
    {
        pvtHelp.SetActiveRecursively(true);
        // The info buttons are hidden for every text tab; only InitContentWithTags turns them back
        // on.
        pvtInfoButtons.SetActiveRecursively(false);
        _text.alignment = alignment;
        _text.Text = text;
        // The frame height comes from the text's measured unclipped height plus CONTENT_OFFSET, so
        // long help texts grow the item and the list scrolls.
        float height = _text.UnclippedTopLeft.y - _text.UnclippedBottomRight.y;
        _frame.SetHeight(height + CONTENT_OFFSET);
        // Clears and re-adds the same container so that the list picks up the new height, then
        // scrolls back to the top.
        scrollList.ClearList(false);
        scrollList.AddItem(_container);
        scrollList.ScrollListTo(0);
    }

    private void InitContentWithTags(string text)
    {
        if (_showTags)
        {
            // An empty A/B tag is used when no resolution exists.
            string abTag = DynamicContent.ABTestingResolution == null ? string.Empty : DynamicContent.ABTestingResolution.VariantId;

            // When tags are shown, the localized info template is formatted with build, service
            // and content values and appended below the about text.
            text += string.Format("\n\n\n\n" + Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HELP_INFO") + "\n\n\n\n",
                Properties.GetTapjoyAppID(),
                Properties.GetTapjoySecretKey(),
                Properties.GetFlurryKey(),
                BuildInfo.buildTag,
                string.Empty,
                string.Empty,
                abTag,
                Properties.GetPlayHavenToken(),
                Properties.GetPlayHavenSecret(),
                BuildInfo.bundleId,
                BuildInfo.bundleVersion,
                "http://content.example/live",
                DynamicContent.AssetBundlesIndexInfo == null ? "Null" : DynamicContent.AssetBundlesIndexInfo.BuildTag,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                Properties.GetKontagentKey(),
                string.Empty,
                Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null),
                Properties.GetChartBoostAppID(),
                string.Empty,
                string.Empty,
                GetConfigsVersions(),
                Properties.GetMobileAppTrackingKey());
        }
        InitContentHelp(text, SpriteText.Alignment_Type.Left);
        pvtInfoButtons.SetActiveRecursively(true);
    }

    /// <summary>
    /// Lists each config file on its own line with its version. It expects every name in
    /// GameConfigs.files to have a key in config.versions.
    /// </summary>
    string GetConfigsVersions()
    {
        string str = string.Empty;

        for (int i = 0; i < GameConfigs.files.Length; i++)
        {
            str += "\n" + GameConfigs.files[i] + " " + GameManager.instance.config.versions[GameConfigs.files[i]];
        }
        return str;
    }

    private void InitContentSettings()
    {
        pvtSettings.SetActiveRecursively(true);
        settings.SetData();

        SetNameAndToken();
    }

    public void SetNameAndToken()
    {
        // The nickname is updated only when the GameSpy object exists; the token line is always
        // set from the profile.
        if (GameSpyObject.Instance != null)
        {
            textNickname.Text = Strings.GetStringFormat("IDS_TEXTS_NICKNAME", GameSpyObject.Instance.PVPDataManager.OwnRecord.user.uniqueNick);
        }
        textToken.Text = Strings.GetStringFormat("IDS_TEXTS_YOUR_TOKEN", _profile.gamespyLogin);
    }

    private void RefreshContent()
    {
        switch (_curTabPage)
        {
            case TAB_PAGE.SETTINGS:
                buttonTabSettings.SetCurrent(true);
                InitContentSettings();
                break;
            case TAB_PAGE.ABOUT:
                buttonTabAbout.SetCurrent(true);
                string strVersion = BuildInfo.bundleVersion;
                // Entering the about tab clears the tap sequence, so any partial entry starts
                // over.
                _strInfo = string.Empty;
                InitContentWithTags(Strings.GetStringFormat("IDS_TEXTS_ABOUT", strVersion));
                break;
            case TAB_PAGE.CREDITS:
                buttonTabCredits.SetCurrent(true);
                InitContentHelp(Strings.GetString("IDS_TEXTS_CREDITS"), SpriteText.Alignment_Type.Center);
                break;
            case TAB_PAGE.HELP:
                buttonTabHelp.SetCurrent(true);
                InitContentHelp(Strings.GetString("IDS_TEXTS_HELP"), SpriteText.Alignment_Type.Left);
                break;
        }
    }

    private void SetTabPage(TAB_PAGE page)
    {
        _curTabPage = page;

        ActivateAllTabButtons();
        HideAllContent();
        RefreshContent();
    }

    private void HideAllContent()
    {
        pvtContent.SetActiveRecursively(false);
    }

    private void ActivateAllTabButtons()
    {
        buttonTabSettings.SetCurrent(false);
        buttonTabAbout.SetCurrent(false);
        buttonTabCredits.SetCurrent(false);
        buttonTabHelp.SetCurrent(false);
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        ReleaseData();

        GameManager.instance.SavePreferences();

        CallAction(ref actionPopupClosed);
    }

    /// <summary>
    /// Each tap appends the last character of the hit collider's name. On a match, the tags are
    /// toggled and the about text is redrawn; that redraw also resets _strInfo because the about
    /// tab is current.
    /// </summary>
    private void OnInfo(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            string name = ptr.hitInfo.collider.name;
            _strInfo += name[name.Length - 1];
            if (_strInfo.Equals(STR_RG))
            {
                _showTags = !_showTags;
                RefreshContent();
            }
        }
    }
}
