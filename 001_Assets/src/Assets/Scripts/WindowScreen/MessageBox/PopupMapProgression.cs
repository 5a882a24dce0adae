/*
 * Shows one district map's name, description and capture progress. It sets the invade button's
 * label and enabled state from the map's status, and fits a progress bar into the gap between the
 * title and the progress text. The clan icon texture is loaded into _texClan on SetData and
 * released in ReleaseData when the window closes.
 */
using UnityEngine;
using static AJavaTools;
using System;
using Zenmetor.Localization;

public class PopupMapProgression : WindowBackground
{
    public Action actionPopupClosed;

    public SpriteText textMapName;
    public SpriteText textProgress;
    public SpriteText textDescription;
    public SlicedProgressBar barProgress;
    public SlicedButtonView buttonInvade;
    public SlicedSprite content;
    public SlicedSprite imageDivider;
    public UIButton buttonBlock;

    public SimpleSprite imageClan;

    /// <summary>
    /// Opaque mid-gray tint for the progress bar while the map is incomplete.
    /// </summary>
    Color COLOR_GRAY = new Color(100 / 255f, 100 / 255f, 100 / 255f, 255 / 255f);

    CardMap _card;
    Texture2D _texClan;

    private void Awake()
    {
        buttonInvade.SetAction(OnInvade);
    }

    private void Start()
    {
        // Sizes to the UI camera width so that the frame spans the screen; the content frame gets
        // 30 extra units.
        content.SetWidth(Utils.GetUICameraWidth() + 30);
        imageDivider.SetWidth(Utils.GetUICameraWidth());
        buttonBlock.SetSize(Utils.GetUICameraWidth(), buttonBlock.height);
    }

    public void SetData(CardMap card)
    {
        _card = card;

        textMapName.Text = Strings.GetString(card.data.name);
        textDescription.Text = Strings.GetString(card.data.description);

        float progress = card.progress;
        float count = card.housesCount;
        
        // LOCKED and NEXT maps always get a disabled locked button. SPECIAL maps follow
        // enableToCapture with fixed English labels. Other maps offer invade until progress
        // reaches the house count, then invade again.
        if(_card.status == CardMap.STATUS.LOCKED || _card.status == CardMap.STATUS.NEXT)
        {
            textProgress.Text = Strings.GetStringFormat("IDS_TEXTS_MAP_IN_PROGRESS", progress, count);
            buttonInvade.SetContentText(Strings.GetString("IDS_TEXTS_MAP_LOCKED_BTN"));
            buttonInvade.SetEnable(false);
        }
        else if (_card.status == CardMap.STATUS.SPECIAL)
        {
            textProgress.Text = Strings.GetStringFormat("IDS_TEXTS_MAP_IN_PROGRESS", progress, count);
            
            buttonInvade.SetContentText(card.enableToCapture ? "Invade" : "Locked");
            buttonInvade.SetEnable(card.enableToCapture);
        }
        else if (progress < count)
        {
            textProgress.Text = Strings.GetStringFormat("IDS_TEXTS_MAP_IN_PROGRESS", progress, count);
            buttonInvade.SetContentText(Strings.GetString("IDS_TEXTS_MAP_INVADE_BTN"));
            buttonInvade.SetEnable(true);
        }
        else
        {
            textProgress.Text = Strings.GetStringFormat("IDS_TEXTS_MAP_COMPLETE", progress, count);
            buttonInvade.SetContentText(Strings.GetString("IDS_TEXTS_MAP_INVADE_AGAIN_BTN"));
            buttonInvade.SetEnable(true);
        }

        // The bar fills the gap between the title's right edge and the progress text's left edge,
        // less 20, and is centred in that gap. E.g. a title at 10 with width 100 ends at 110, and
        // progress at 400 with width 90 starts at 310. That gives a width of 180 centred at x 210.
        float progressWidth = textProgress.transform.position.x - textProgress.TotalWidth - (textMapName.transform.position.x + textMapName.TotalWidth) - 20;
        float progressX = (textProgress.transform.position.x - textProgress.TotalWidth + (textMapName.transform.position.x + textMapName.TotalWidth)) / 2;

        // Gray while incomplete; a finished map uses the bar's second color.
        barProgress.bars[0].color = progress < count ? COLOR_GRAY : barProgress.bars[0].color2;
        barProgress.UpdatedColor();
        barProgress.SetProgress(progress, count);
        barProgress.SetWidth(progressWidth);

        barProgress.transform.position = Utils.SetVectorX(barProgress.transform.position, progressX);
        // Loads into _texClan by reference so that ReleaseData can unload the same texture.
        GameManager.instance.textureStorage.LoadTexture(ref _texClan, imageClan, card.data.color.LoadIcon(), DataGangsterColor.RECT_ICON);
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        ReleaseData();

        CallAction(ref actionPopupClosed);
    }

    public override void ReleaseData()
    {
        GameManager.instance.textureStorage.UnloadTexture(ref _texClan);
    }

    private void OnInvade()
    {
        MenuManager.instance.GoDistrict(_card);
    }

    /// <summary>
    /// Reports a zero size.
    /// </summary>
    public override Vector3 GetSize() 
    {
        return Vector3.zero;
    }
}
