// Stand-in for EZ GUI's UIListItemContainer (EZ GUI): an item of a UIScrollList made of child objects; a tap selects
// it in its list; its text is that of its first child SpriteText.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	internal UIScrollList list;
	SpriteText label;

	public string Text
	{
		get
		{
			if (label == null)
				ScanChildren();
			return label != null ? label.Text : "";
		}
	}

	public void ScanChildren()
	{
		label = GetComponentInChildren<SpriteText>();
	}

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && list != null)
			list.Select(this);
	}
}
