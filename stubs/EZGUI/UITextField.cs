// Stand-in for EZ GUI's UITextField (EZ GUI): keeps its text; a tap gives it focus (focus delegates run) and the
// host types into it with HostType.
public class UITextField : AutoSpriteControlBase
{
	public delegate void FocusDelegate(UITextField field);

	public int maxLength;
	string text = "";
	FocusDelegate focusDelegate;

	public string Text
	{
		get { return text; }
		set { text = value == null ? "" : value; }
	}

	public void AddFocusDelegate(FocusDelegate del)
	{
		focusDelegate += del;
	}

	public void SetFocusDelegate(FocusDelegate del)
	{
		focusDelegate = del;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!TakesInput)
			return;
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && focusDelegate != null)
			focusDelegate(this);
	}

	// Host: the player taps the field and types; returns whether the field took it.
	public bool HostType(string typed)
	{
		if (!UIManager.Tap(this))
			return false;
		Text = maxLength > 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
		return true;
	}
}
