// Stand-in for EZ GUI's UIScrollList (EZ GUI): keeps its items, scroll position and selection; selecting an item
// calls methodToInvokeOnSelect on scriptWithMethodToInvoke; scrolling to an item calls the item-snapped delegates.
// Draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public ORIENTATION orientation;
	public Vector2 viewableArea;
	public float extraEndSpacing;
	public bool controlIsEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvokeOnSelect = "";
	List<IUIListObject> items = new List<IUIListObject>();
	IUIListObject selected;
	float scrollPos;
	ItemSnappedDelegate itemSnapped;

	public int Count
	{
		get { return items.Count; }
	}

	public IUIListObject SelectedItem
	{
		get { return selected; }
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public void AddItem(IUIListObject item)
	{
		items.Add(item);
		Link(item, this);
		item.transform.parent = transform;
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in items)
		{
			Link(item, null);
			if (destroy)
				Destroy(item.gameObject);
		}
		items.Clear();
		selected = null;
		scrollPos = 0f;
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = Mathf.Clamp01(pos);
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		IUIListObject item = GetItem(index);
		if (item == null)
			return;
		scrollPos = items.Count > 1 ? (float)index / (items.Count - 1) : 0f;
		if (itemSnapped != null)
			itemSnapped(item);
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		itemSnapped += del;
	}

	public void UpdateCamera()
	{
	}

	public void SetupCameraAndSizes()
	{
	}

	internal void Select(IUIListObject item)
	{
		if (!controlIsEnabled)
			return;
		selected = item;
		UIManager.CallMethod(scriptWithMethodToInvoke, methodToInvokeOnSelect);
	}

	static void Link(IUIListObject item, UIScrollList list)
	{
		UIListItem li = item as UIListItem;
		if (li != null)
			li.list = list;
		UIListItemContainer c = item as UIListItemContainer;
		if (c != null)
			c.list = list;
	}
}
