using UnityEngine;

public class TextScale : MonoBehaviour
{
    public SpriteText text;
    public float maxWidth;

    private float _baseSize = 0f;

    public string Text
    {
        get { return GetText().Text; }
        set
        {
            GetText().Text = value;
            Scale();
        }
    }

    public void Scale()
    {
        SpriteText spriteText = GetText();
        if (_baseSize <= 0f)
        {
            _baseSize = spriteText.characterSize;
        }
        spriteText.SetCharacterSize(_baseSize);

        float width = spriteText.TotalWidth;
        if (maxWidth > 0f && width > maxWidth)
        {
            spriteText.SetCharacterSize(_baseSize * maxWidth / width);
        }
    }

    private SpriteText GetText()
    {
        if (text == null)
        {
            text = GetComponent<SpriteText>();
        }
        return text;
    }
}
