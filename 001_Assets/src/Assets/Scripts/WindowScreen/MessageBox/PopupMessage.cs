/// <summary>
/// Shows a single message and widens its frame to the text's width plus 40.
/// </summary>
public class PopupMessage : WindowModal
{
    public SpriteText textMessage;
    public SlicedSprite content;

    public void SetData(string strMessage)
    {
        textMessage.Text = strMessage;
        float width = textMessage.TotalWidth + 40;
        content.SetWidth(width);
    }
}
