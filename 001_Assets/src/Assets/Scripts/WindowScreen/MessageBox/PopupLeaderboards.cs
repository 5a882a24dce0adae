/*
 * Runs the event popup with two tabs, rules and leaderboard. Both tabs fill the same leaderboard
 * page with the current PvE event from GameManager. Tab switching follows the usual sequence:
 * clear all highlights, hide the content root, then show and fill the chosen tab.
 */
using System;
using UnityEngine;
using Zenmetor.DynamicContentPipeline;

public class PopupLeaderboards : WindowBackground
{
    public Action actionPopupClosed;
    public TabButtonView buttonTab1;
    public TabButtonView buttonTab2;
    public SlicedSprite frameGray;
    public SlicedSprite frameGrayForeground;
    public GameObject pvtContent;
    public GameObject pvtLeaderboards;

    public PageLeaderboards pageLeaderboards;

    public enum LBPageType
    {
        INFO,
        SCORES
    }

    private TAB_PAGE _curTabPage;

    private void Awake()
    {
        buttonTab1.SetAction(SetTabPage, TAB_PAGE.TOP1);
        buttonTab2.SetAction(SetTabPage, TAB_PAGE.TOP2);

        Preload();
    }

    private void Start()
    {
        frameGray.SetWidth(Utils.GetUICameraWidth());
        frameGrayForeground.SetWidth(Utils.GetUICameraWidth());
    }

    public override void SetData()
    {
        // The tab labels are fixed English strings rather than localized keys, and the rules tab
        // opens first.
        buttonTab1.textLabel.Text = "Event Rules";
        buttonTab2.textLabel.Text = "Leaderboard";
        Utils.CenterTabButtons(new[] { buttonTab1, buttonTab2 });
        SetTabPage(TAB_PAGE.TOP1);
    }
    
    /// <summary>
    /// Re-enables the leaderboard panel, which HideAllContent turned off, and hands the event to
    /// the page.
    /// </summary>
    private void InitContent(DataEvent ev, LBPageType pt)
    {
        pvtLeaderboards.SetActiveRecursively(true);
        pageLeaderboards.SetData(ev);
    }

    private void RefreshContent()
    {
        // Each tab reads the event anew from GameManager, so switching tabs picks up any change to
        // the current event.
        switch (_curTabPage)
        {
            case TAB_PAGE.TOP1:
                buttonTab1.SetCurrent(true);
                InitContent(GameManager.instance.pveEvent.GetCurrentEvent(), LBPageType.INFO);
                break;
            case TAB_PAGE.TOP2:
                buttonTab2.SetCurrent(true);
                InitContent(GameManager.instance.pveEvent.GetCurrentEvent(), LBPageType.SCORES);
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
        buttonTab1.SetCurrent(false);
        buttonTab2.SetCurrent(false);
    }

    /// <summary>
    /// Releases data and then notifies the listener after the base close logic runs.
    /// </summary>
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        ReleaseData();

        CallAction(ref actionPopupClosed);
    }
}
