// Stand-in for EZ GUI's UIListItem (EZ GUI): a button item of a UIScrollList; a tap selects it in its list.
public class UIListItem : UIButton, IUIListObject
{
	internal UIScrollList list;
	string text = "";

	public string Text
	{
		get { return text; }
		set
		{
			text = value == null ? "" : value;
			SpriteText label = GetComponentInChildren<SpriteText>();
			if (label != null)
				label.Text = text;
		}
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!TakesInput)
			return;
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && list != null)
			list.Select(this);
	}
}
