/*
 * Base for special map popups: it holds the map data, wires the Close and Invade buttons and runs
 * a countdown. Subclasses call Init from Awake and override SetData, which must run before the
 * first Update because UpdateTime reads _data every frame. When no time is left the popup closes
 * itself, and closing releases the data and fires actionPopupClosed.
 */
using System;
using UnityEngine;

public class PopupSpecialMapBase : WindowModal
{    
    public Action actionPopupClosed;
    public SpriteText textTitle;
    public SpriteText textTime;
    public SpriteText textStuffDescription;
    public SlicedButtonView buttonClose;
    public SlicedButtonView buttonInvade;

    public Action<DataMap> actionInvade;

    protected TextureStorage _textureStorage;
    protected DataMap _data;

    protected void Init()
    {
        _textureStorage = GameManager.instance.textureStorage;

        //buttons
        buttonClose.SetAction(Close);
        buttonInvade.SetAction(OnInvade);
    }

    public virtual void SetData(DataMap data)
    {
        _data = data;
    }

    void Update()
    {
        UpdateTime();
    }

    protected void UpdateTime()
    {
        TimeSpan time = _data.GetTimeLeft();

        if (time > TimeSpan.Zero)
        {
            textTime.Text = Utils.TimeToString2(_data.GetTimeLeft());
        }
        else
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

    public void OnInvade()
    {
        if (actionInvade != null)
        {
            actionInvade(_data);
        }
    }
}
