/*
 * Description window whose close button is stretched over the whole UI camera area on Start.
 * OnCloseWindow fires actionClose after the base hook. backHeight and height expose the background
 * and frame heights, the first with 3 units added.
 */
using System;
using UnityEngine;

public class WindowExpandedDescription : WindowBase
{
    public UIButton buttonClose;
    public CompositeFrame frame;
    public SlicedSprite imageBack;

    public Action actionClose;

    public void Start()
    {
        buttonClose.SetSize(Utils.GetUICameraWidth(), Utils.GetUICameraHeight());
    }

    public void SetButtonClosePosition()
    {
        buttonClose.transform.position = new Vector3(0, 0, transform.position.z);
    }

    void OnClose()
    {
        Close();
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        if (actionClose != null)
        {
            actionClose();
        }
    }
    public float backHeight
    {
        get { return imageBack.height + 3f; }
    }
    public float height
    {
        get { return frame.height; }
    }

    public override Vector3 GetPosition()
    {
        return Vector3.zero;
    }

    public override Vector3 GetSize()
    {
        return Vector3.zero;    
    }
}
