/*
 * Shows a value in a badge: it sets the text and sizes the background to the text width plus a
 * gap, kept between 8.28125 and 34 units. The background is hidden when the value is empty or "0".
 */
using UnityEngine;

public class Notificator : MonoBehaviour 
{
    public  const   float       IMAGE_VALUE_BACK_MIN_WIDTH  = 8.28125f;
    public  const   float       IMAGE_VALUE_BACK_MIN_MAX    = 34.0f;
    public  const   float       IMAGE_VALUE_GAP             = 4.5f;

	public 			SlicedSprite 	imageBack;
    public          SpriteText      textValue;

	public void SetData( string value )
	{
		textValue.Text = value;

        // A text 10 units wide gives 14.5; a text 40 units wide is capped at 34.
        float width = Mathf.Clamp( textValue.TotalWidth + IMAGE_VALUE_GAP, IMAGE_VALUE_BACK_MIN_WIDTH, IMAGE_VALUE_BACK_MIN_MAX );

        imageBack.SetWidth( width );
        imageBack.gameObject.SetActiveRecursively( !string.IsNullOrEmpty(value) && !value.Equals("0") );
	}

    public void SetData( int value )
    {
        // A value of 0 becomes "0", so the background is hidden.
        SetData( value.ToString() );
    }
}
