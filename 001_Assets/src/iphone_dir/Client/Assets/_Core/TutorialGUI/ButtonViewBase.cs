/*
 * Base behaviour for a sprite button. It hooks the UIButton's input delegate and turns pointer
 * events into a pressed flag. On a tap that lands while the button is enabled and pressed, it
 * plays a tap sound and runs the stored action. The enabled, pressed and visible flags feed
 * UpdateState, which picks one of three virtual view hooks (pressed, enabled, disabled) for
 * subclasses to restyle. A static flag shared by all instances records that some button is held,
 * so the pressed setter will not press another button until that one is released. Subclasses call
 * Init, usually from Awake, to reset the flags and register for input.
 */
using UnityEngine;
//----------------------------------------------------------------------------------------
public class ButtonViewBase : MonoBehaviour
{
	public UIButton button = null;
	protected bool _enable = false;
    protected bool _pressed = false;
    protected bool _visible = false;

	protected System.Action _action = null;
	
	#region interface

    /// <summary>
    /// Shared by every button view; written by SetPressed, Init and OnDestroy.
    /// </summary>
    protected static bool _pressedGlobal = false;
	/// <summary>
	/// The view is redrawn first, then the UIButton's own enabled flag is switched to match.
	/// </summary>
	public void SetEnable( bool value )
	{
		_enable = value;

		UpdateState();

		button.controlIsEnabled = value;
	}

    public void SetPressed(bool value)
    {
        _pressed = value;
        _pressedGlobal = value;
        UpdateState();
    }

	public void SetVisible( bool value )
	{
		_visible = value;
		
		// Activation is toggled only when it differs, but UpdateState runs either way.
		if( gameObject.active != _visible )
		{
			gameObject.SetActiveRecursively( _visible );
		}
		
		UpdateState();
	}

	public bool enable
	{
		get{ return _enable; }
		set
		{
			if( _enable != value ) SetEnable( value );
		}
	}
	
	protected bool pressed
	{
		get{ return _pressed; }
		set
		{
            if (_pressed != value)
            {
                // Going from false to true is refused while the shared flag is set, but releasing
                // is always allowed. Example: pressing A sets the shared flag, so a PRESS on B
                // leaves B unpressed until A's release clears it.
                if (!_pressedGlobal || !value)
                {
                    SetPressed(value);
                }
            }
		}
	}
	
	public bool visible
	{
		get{ return _visible; }
		set
		{
			if( _visible != value ) SetVisible( value );
		}
	}
	
	public void SetAction( System.Action action )
	{
		_action = action;
	}
	
	public System.Action action
	{
		get{ return _action; }
		set{ SetAction( value ); }
	}

	#endregion	

	#region private & protected

	/// <summary>
	/// Resets every flag, including the shared one, to enabled, unpressed and visible before
	/// finding the button and registering OnInput.
	/// </summary>
	protected virtual void Init()
	{
		_enable = true;
		_pressed = false;
		_visible = true;
        _pressedGlobal = false;

		FindButton();

		if( button != null ) button.AddInputDelegate( OnInput );
	}
	
	/// <summary>
	/// An inspector-assigned button is kept; otherwise this object, then its parent, is searched,
	/// and button stays null if neither has one.
	/// </summary>
	private void FindButton()
	{
		if( button == null )
		{
			button = transform.GetComponent<UIButton>();
			
			if( button == null && transform.parent != null )
			{
				button = transform.parent.GetComponent<UIButton>();
			}
		}
	}

	//----------------------------------------------------------------------
	public virtual void UpdateState()
	{
		// Disabled wins over pressed: a disabled button shows the disabled view even while
		// _pressed is true.
		if( _enable )
		{
			if( _pressed )
                OnPressedView();
			else
                OnEnabledView();
		}
		else
        {
            OnDisabledView();
        }
	}
	
	protected virtual void OnPressedView(){}
	protected virtual void OnEnabledView(){}
	protected virtual void OnDisabledView(){}

	//----------------------------------------------------------------------
	protected virtual void OnInput( ref POINTER_INFO inf )
	{
		if( !gameObject.active ) return;

		bool doAction = false;
		
		switch( inf.evt )
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
			{
				// The action fires only if the press began on this button and was not cleared by a
				// release, move-off or non-tap drag.
				if( enable && pressed ) doAction = true;
                pressed = false;
				break;
			}

            case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                pressed = false;
			break;

            case POINTER_INFO.INPUT_EVENT.DRAG:
                // A drag that still counts as a tap keeps the press alive.
                if (!inf.isTap)
                {
                    pressed = false;
                }
                break;

			case POINTER_INFO.INPUT_EVENT.PRESS:
			{
                pressed = true;
				break;
			}		
		}

		if( doAction )
		{
            AudioManager.Play("SoundGenericButtonTap");
            OnAction();
		}
	}

    protected virtual void OnAction()
    {
        if(action != null)
        {
            action();
        }
    }

	protected virtual void OnDestroy()
	{
		// Clearing the shared flag when this button held it lets other buttons be pressed after it
		// is destroyed.
		if( button != null ) button.RemoveInputDelegate( OnInput );
        if (pressed)
        {
            _pressedGlobal = false;
        }
		action = null;
	}
	
	protected void OnDisable() 
	{ 
		// Releasing on disable stops a hidden button from keeping the shared flag set.
		if(pressed)
		{
			SetPressed( false );
		}
	}
	#endregion
}

//----------------------------------------------------------------------------------------
