/*
 * Modal settings window wrapping a Settings panel and an optional surrender button. SetData
 * refreshes the panel and shows or hides surrender. OnCloseWindow saves preferences and then fires
 * actionClose, and OnSurrender calls Close before it fires actionSurrender.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

public class PopupSettings : WindowModal
{
    public Settings settings;
    public SlicedButtonView buttonSurrender;
    public SlicedButtonView buttonClose;
    
    public Action actionSurrender;
    public Action actionClose;

    void Awake()
    {
        buttonSurrender.SetAction(OnSurrender);
        buttonClose.SetAction(Close);
    }

    public void SetData(bool showSurrender)
    {
        base.SetData();
        settings.SetData();

        buttonSurrender.SetVisible(showSurrender);
    }

    private void OnSurrender()
    {
        Close();
        CallAction(ref actionSurrender);
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
        GameManager.instance.SavePreferences();
        CallAction(ref actionClose);
    }
}
