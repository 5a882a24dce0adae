/*
 * Generic modal dialog with a title, a message, zero to three buttons and an optional close
 * button. Each Init overload first lays out the text through the virtual InitContent, then wires
 * the DialogButton slots it needs, hides the rest and records which slot the Back key presses.
 * SetItemsPositions sizes the background and places the title and button pivots from the window
 * height. Subclasses override InitContent but reuse that layout step.
 */
using Zenmetor.Localization;
using UnityEngine;
using System;

public class PopupSimple : WindowModal
{
    /// <summary>
    /// One button slot: its view, its label, and whether a tap closes the current window before the
    /// callback runs. It is Serializable so Unity can set up the slots from the inspector.
    /// </summary>
    [Serializable]
    public class DialogButton
    {
        public SlicedButtonView button;
        public SpriteText text;
        public bool autoClose;

        private Action actionTap;
        
        public void Init(string label, Action actionTap)
        {
            button.SetContentText(label);
            this.actionTap = actionTap;

            if (button != null)
            {
                button.SetAction(OnButtonTap);
            }

            // Init always turns autoClose back on, so any other value must be set after Init.
            autoClose = true;
            AudioManager.Play("SoundPopUpOpening");
        }

        public void SetActive(bool state)
        {
            if (button != null)
            {
                button.gameObject.SetActiveRecursively(state);
            }
        }

        /// <summary>
        /// The window is closed before the callback runs, so anything the callback shows comes
        /// after the close.
        /// </summary>
        void OnButtonTap()
        {
            if (autoClose && WindowManager.instance != null)
            {
                WindowManager.instance.CloseCurWindow();
            }

            if (actionTap != null)
            {
                actionTap();
            }

            if (!GameObject.Find("InterruptPauseAndroid"))
            {
                Tutorial.FinishFunctionIfExist("ShowTip");
            }
        }
    }

    public SlicedSprite imageBack;
    public Transform pvtButtons;
    public Transform pvtTitle;
    public SpriteText textTitle;
    public SpriteText textMessage;
    public TextScale textMessageScale;
    public GameObject imageDivider;    

    /// <summary>
    /// Slot whose button action the Back key runs, or null when Back is not handled here. Each Init
    /// overload and InitCloseButton overwrite it.
    /// </summary>
    DialogButton buttonBack;

    public DialogButton buttonLeft = new DialogButton();
    public DialogButton buttonRight = new DialogButton();
    public DialogButton button = new DialogButton();
    public DialogButton buttonClose = new DialogButton();

    /// <summary>
    /// Side-button offset from the centre in X. The two-button layout uses Min and the three-button
    /// layout uses Max, with the left button at minus and the right at plus.
    /// </summary>
    public int buttonPosXMin = 24;
    public int buttonPosXMax = 42;
    

    //3 кнопки
    public void Init(string title, string message, 
                    string buttonLabelLeft, Action eventTapLeft, 
                    string buttonLabelCenter, Action eventTapCenter, 
                    string buttonLabelRight, Action eventTapRight, int backButtonPos = 0)
    {
        InitContent(title, message);
        buttonLeft.Init(buttonLabelLeft, eventTapLeft);
        button.Init(buttonLabelCenter, eventTapCenter);
        buttonRight.Init(buttonLabelRight, eventTapRight);
        buttonClose.SetActive(false);

        // Index 0 maps to null, so backButtonPos 0 leaves Back unhandled, and 1, 2 and 3 pick
        // left, centre and right. Any other value throws IndexOutOfRangeException.
        var buttons = new DialogButton[] {null, buttonLeft, button, buttonRight};
        buttonBack = buttons[backButtonPos];

        buttonLeft.button.transform.localPosition = Utils.SetVectorX(buttonLeft.button.transform.localPosition, -buttonPosXMax);
        buttonRight.button.transform.localPosition = Utils.SetVectorX(buttonLeft.button.transform.localPosition, buttonPosXMax);
    }

    //2 кнопки
    public void Init(string title, string message, string buttonLabelLeft, Action eventTapLeft, string buttonLabelRight, Action eventTapRight, int backButtonPos = 2)
    {
        InitContent(title, message);

        buttonLeft.Init(buttonLabelLeft, eventTapLeft);
        buttonRight.Init(buttonLabelRight, eventTapRight);
        button.SetActive(false);
        buttonClose.SetActive(false);

        // Here the map is null, left, right. The default of 2 makes Back press the right button.
        var buttons = new DialogButton[] { null, buttonLeft, buttonRight };
        buttonBack = buttons[backButtonPos];

        buttonLeft.button.transform.localPosition = Utils.SetVectorX(buttonLeft.button.transform.localPosition, -buttonPosXMin);
        buttonRight.button.transform.localPosition = Utils.SetVectorX(buttonLeft.button.transform.localPosition, buttonPosXMin);
    }

    //1 кнопка
    public void Init(string title, string message, string buttonLabel, Action eventTap)
    {
        InitContent(title, message);
        button.Init(buttonLabel, eventTap);

        buttonLeft.SetActive(false);
        buttonRight.SetActive(false);
        buttonClose.SetActive(false);

        buttonBack = button;
    }

    //без кнопок
    public void Init(string title, string message)
    {
        InitContent(title, message);

        button.SetActive(false);
        buttonLeft.SetActive(false);
        buttonRight.SetActive(false);
        buttonClose.SetActive(false);

        buttonBack = null;
    }

    /// <summary>
    /// Sets the texts and lets textMessageScale resize the message. It then passes the text height
    /// plus 26 padding to SetItemsPositions, which moves the message transform itself.
    /// </summary>
    protected virtual void InitContent(string title, string message)
    {
        textTitle.Text = title;
        textMessage.alignment = SpriteText.Alignment_Type.Center;
        textMessage.Text = message;
        textMessageScale.Scale();

        imageDivider.SetActiveRecursively(string.IsNullOrEmpty(title) == false);

        float textHeight = Utils.GetTextHeight(textMessage);
        float windowHeight = textHeight + 26;
        SetItemsPositions(title, message, windowHeight, textMessage.transform);
    }

    /// <summary>
    /// Adds 16 when there is a title, or shifts the message up by 7.5 when there is none, and adds
    /// 13 for a non-empty message. Example: text height 40 with a title and a message gives
    /// 40+26+16+13 = 95. The background is then 95 high, the buttons sit at -47.5+13 = -34.5, and
    /// the title and close button sit at 34.5.
    /// </summary>
    protected void SetItemsPositions(string title, string message, float windowHeight, Transform trMessage)
    {
        float textPos = 0;
        if (!string.IsNullOrEmpty(title))
        {
            windowHeight += 16;
        }
        else
        {
            textPos += 7.5f;
        }

        if (string.IsNullOrEmpty(message) == false)
        {
            windowHeight += 13;
        }

        imageBack.SetHeight(windowHeight);
        trMessage.localPosition = Utils.SetVectorY(trMessage.localPosition, textPos);

        pvtButtons.transform.localPosition = new Vector3(0, -windowHeight / 2 + 13, 0);
        pvtTitle.transform.localPosition = new Vector3(0, windowHeight / 2 - 13, 0);
        buttonClose.button.transform.localPosition = Utils.SetVectorY(buttonClose.button.transform.localPosition, windowHeight / 2 - 13);
    }

    public void Start()
    {
    }

    /// <summary>
    /// Call this after an Init overload, because every overload hides buttonClose. This call shows
    /// it again and makes Back press it.
    /// </summary>
    public void InitCloseButton(Action eventTap)
    {
        buttonClose.Init(string.Empty, eventTap);
        buttonClose.SetActive(true);

        buttonBack = buttonClose;
    }

    /// <summary>
    /// Runs the Back slot's button action instead of closing the window the way the base handler
    /// does. It returns false when no slot is set or the slot's button has no action.
    /// </summary>
    public override bool HandleBackKey()
    {
        if (buttonBack != null && buttonBack.button.action != null)
        {
            buttonBack.button.action();
            return true;
        }

        return false;
    }

    public void SetMessageAlignment(SpriteText.Alignment_Type alignment)
    {
        textMessage.SetAlignment(alignment);
    }
}
