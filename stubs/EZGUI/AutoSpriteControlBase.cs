// Stand-in for EZ GUI's AutoSpriteControlBase (EZ GUI): a sprite control that passes the pointer events the host
// delivers to its input delegates while it is enabled and shown.
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public bool controlIsEnabled = true;
	EZInputDelegate inputDelegate;

	internal bool TakesInput
	{
		get { return controlIsEnabled && !IsHidden(); }
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (TakesInput && inputDelegate != null)
			inputDelegate(ref ptr);
	}
}
