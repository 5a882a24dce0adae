using UnityEngine;

public class RGGridSprite : RGSpriteBase
{
    public Color color = Color.white;

    public void SetColor(Color value)
    {
        color = value;
        if (renderer != null)
        {
            renderer.material.color = value;
        }
    }
}
