/*
 * Menu button that tints its icon and label and switches a sliced frame between states 0 and 1.
 * Disabled looks the same as pressed. A notification badge shows a value string, and every
 * UpdateState reapplies that value so the badge stays off while the button is not visible.
 */
using UnityEngine;

public class MenuButtonView : ButtonViewBase
{
	protected int _STATE_NORMAL = 0;
	protected int _STATE_PRESSED = 1;
	
	#region inspector properties
	public PackedSprite imageIcon = null;
	public SpriteText textLabel = null;
	public Notificator notificator;
	public SlicedSprite view = null;

	Color _COLOR_NORMAL = new Color(0.518f, 0.545f, 0.561f, 1.0f);
	Color _COLOR_PRESSED = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	Color _COLOR_LABEL_NORMAL = Consts.COLOR_TEXT_GRAY;
	Color _COLOR_LABEL_PRESSED = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private string _value;

	#endregion

	#region unity function

    private void Awake()
    {
		Init();

		if( view != null ) view.Init();

        if (notificator != null) 
		{
			notificator.imageBack.Init();
		}

        // Sets the badge to "0" before the first redraw, so UpdateState reapplies "0" rather than
        // an unset value.
        SetValue(0);

		UpdateState();
    }

	#endregion	
	#region Состояния вьювера на основе состояний ButtonView
	protected override void OnPressedView()
	{
		if(imageIcon != null) imageIcon.SetColor(_COLOR_PRESSED);
		if(textLabel != null) textLabel.SetColor(_COLOR_LABEL_PRESSED);
		
		if( view != null ) view.SetState( _STATE_PRESSED );
	}
	
	protected override void OnEnabledView()
	{
		if(imageIcon != null) imageIcon.SetColor(_COLOR_NORMAL);
		if(textLabel != null) textLabel.SetColor(_COLOR_LABEL_NORMAL);
		
		if( view != null ) view.SetState( _STATE_NORMAL );
	}

	protected override void OnDisabledView()
	{
		if(imageIcon != null) imageIcon.SetColor(_COLOR_PRESSED);
		if(textLabel != null) textLabel.SetColor(_COLOR_LABEL_PRESSED);
		
		if( view != null ) view.SetState( _STATE_PRESSED );
	}	
	#endregion	
	
	#region notificator
	public void SetValue(int value)
	{
		SetValue(value.ToString());
	}

    public void SetValue(string value)
    {
        _value = value;
        if (notificator != null)
        {
            notificator.SetData(_value);

            // After the data is set, the badge is forced inactive whenever the base visible flag
            // is false.
            if (!visible)
            {
                notificator.gameObject.SetActiveRecursively(false);
            }
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // Runs after the view hooks so the badge follows the current visible flag.
        SetValue(_value);
    }

	#endregion
}
