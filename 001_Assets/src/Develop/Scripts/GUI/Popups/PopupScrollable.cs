/*
 * Shows a popup whose message scrolls inside a list instead of stretching the window. Awake moves
 * textMessage into a new list item container. InitContent sizes the list's viewable area from the
 * text height, lays out the frame, then puts the container back into the emptied list, scrolled to
 * the top.
 */
using Zenmetor.Localization;
using UnityEngine;

public class PopupScrollable : PopupSimple
{
    public UIScrollList scrollList;

    private UIListItemContainer _container;

    void Awake()
    {
        var container = new GameObject("Container");
        _container = container.AddComponent<UIListItemContainer>();

        textMessage.transform.parent = _container.transform;
        textMessage.transform.localPosition = Vector3.zero;
    }

    protected override void InitContent(string title, string message)
    {
        textTitle.Text = title;
        textMessage.alignment = SpriteText.Alignment_Type.Center;
        textMessage.Text = message;

        imageDivider.SetActiveRecursively(string.IsNullOrEmpty(title) == false);

        float textHeight = Utils.GetTextHeight(textMessage);
        float windowHeight = Utils.GetTextHeight(textMessage) + scrollList.extraEndSpacing * 2;
        // Text taller than 120 units keeps the viewable height already set on the list, so the
        // window stops growing and the text scrolls instead.
        if (textHeight > 120)
        {
            windowHeight = scrollList.viewableArea.y;
        }

        scrollList.viewableArea.y = windowHeight;
        scrollList.SetupCameraAndSizes();

        windowHeight += 13;
        SetItemsPositions(title, message, windowHeight, scrollList.transform);

        scrollList.ClearList(false);
        scrollList.AddItem(_container);
        scrollList.ScrollListTo(0);
    }
}
