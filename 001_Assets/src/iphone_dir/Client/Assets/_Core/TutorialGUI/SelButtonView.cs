/*
 * Button view that adds a hold action beside the tap action. PRESS records the real time. Any
 * later input event on the still-pressed button that comes more than HOLD_DUR seconds after it
 * runs the hold action instead of the tap. Otherwise input is handled as in the base class, but no
 * tap sound is played.
 */
using System;
using UnityEngine;
//----------------------------------------------------------------------------------------
public class SelButtonView : ButtonViewBase
{
    private const float HOLD_DUR = 0.5f;
    
    #region inspector properties
	public SlicedSprite view = null;
	#endregion	

    private float timePressed = 0;
    protected Action _actionHold;

	#region unity function
    private void Awake()
    {
		Init();
		
        if (view != null)  view.Init();

		UpdateState();
    }
    #endregion
        
	#region interface
    public void Show(bool show)
    {
        // Assumes view is assigned.
        view.Show(show);
    }
	#endregion

    protected override void OnInput(ref POINTER_INFO inf)
    {
		if( !gameObject.active ) return;

		bool doAction = false;

		switch( inf.evt )
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
			{
				if( enable && pressed ) doAction = true;
                pressed = false;
                break;
			}

			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
            {
                pressed = false;
                break;
            }
			case POINTER_INFO.INPUT_EVENT.DRAG:
            {
                if (!inf.isTap)
                {
                    pressed = false;
                }
                break;
            }
			case POINTER_INFO.INPUT_EVENT.PRESS:
			{
				timePressed = Time.realtimeSinceStartup;
                pressed = true;
				break;
			}		
		}

        // Checked after the switch on each event, so a hold fires only when an event arrives, not
        // on a timer. Example: pressed at 10.0 s, a DRAG at 10.6 s gives 0.6 > 0.5 and fires. A
        // TAP clears pressed inside the switch, so a long press ending straight in a tap still
        // runs the tap action.
        if (pressed && (Time.realtimeSinceStartup - timePressed > HOLD_DUR) && actionHold != null)
        {
            WindowManager.uiManagerInstance.Detarget(inf.id);
            OnActionHold();
            // Clearing pressed means a later TAP finds the button unpressed and runs no tap
            // action.
            pressed = false;
        }
        else if (doAction)
        {
            OnAction();
        }
    }

    protected virtual void OnActionHold()
    {
        if (actionHold != null) actionHold();
    }

    public void SetActionHold(System.Action actionHold)
    {
        _actionHold = actionHold;
    }

    /// <summary>
    /// While null, holds never fire and long presses act as ordinary taps.
    /// </summary>
    public System.Action actionHold 
    { 
        get { return _actionHold; } 
        set { SetActionHold(value); } 
    }
}
//----------------------------------------------------------------------------------------
