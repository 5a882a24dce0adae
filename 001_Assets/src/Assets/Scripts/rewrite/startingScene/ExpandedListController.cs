/*
 * Opens one item of a scroll list in place: items above it move up and items below move down,
 * leaving a gap where a description window is placed. ExpandItem and ShrinkItem share
 * _expandedItemId and the two translate amounts, and ShrinkItem undoes exactly what ExpandItem
 * applied. A subclass supplies the window height through ShowWindowDescription.
 * CreateDescriptionWindow must run before ExpandItem, because ExpandItem positions
 * _descriptionWindow.
 */
using UnityEngine;

public class ExpandedListController : WindowInventory
{
	public PageScrollList scrollList;

	/// <summary>
	/// -1 means no item is expanded; ShrinkItem checks this before undoing offsets.
	/// </summary>
	protected int _expandedItemId = -1;

	protected float _topItemsTranslate;

	protected float _bottomItemsTranslate;

	protected GameObject _descriptionWindow;

	public GameObject windowDescriptionPrefab;

	public virtual void CreateDescriptionWindow()
	{
		// Preloads the window only once, and only if a prefab is assigned.
		if (_descriptionWindow == null && windowDescriptionPrefab != null)
		{
			_descriptionWindow = WindowManager.instance.PreloadWindow(windowDescriptionPrefab);
		}
	}

	public void Clear()
	{
		scrollList.ResetDefaults();
		scrollList.FreeItems();
	}

	protected void ExpandItem(int index)
	{
		_expandedItemId = index;
		scrollList.ScrollToItemIndexInstantly(index);
		// Extra height the gap needs beyond one item; a window of 300 with items of 100 gives 200.
		float num = ShowWindowDescription(index) - scrollList.GetItemSize();
		int currentIndex = scrollList.GetCurrentIndex();
		// GetItem takes an index relative to the first visible item, so the absolute index is
		// converted.
		int num2 = _expandedItemId - currentIndex;
		float y = scrollList.GetItem(num2).transform.localPosition.y;
		float num3 = scrollList.mover.transform.localPosition.y + y - scrollList.GetItemSize() / 2f;
		_bottomItemsTranslate = num;
		// If moving the lower items would push the expanded item's edge past half the view, the
		// overflow goes to the upper items instead. With num 200, -num3 50 and half view 150,
		// bottom becomes 100 and top becomes 100.
		if (-num3 + num > scrollList.viewableArea.y / 2f)
		{
			_bottomItemsTranslate = num - (-num3 + num - scrollList.viewableArea.y / 2f);
		}
		_topItemsTranslate = num - _bottomItemsTranslate;
		for (int i = 0; i < num2 + 1; i++)
		{
			scrollList.GetItem(i).transform.Translate(0f, _topItemsTranslate, 0f);
		}
		for (int j = num2 + 1; j < scrollList.Count; j++)
		{
			scrollList.GetItem(j).transform.Translate(0f, -_bottomItemsTranslate, 0f);
		}
		IUIListObject item = scrollList.GetItem(num2);
		if (item != null)
		{
			Vector3 position = item.transform.position;
			// Hides the item and centres the window num/2 below its position so the window covers
			// the gap.
			item.gameObject.SetActiveRecursively(false);
			_descriptionWindow.transform.position = new Vector3(position.x, position.y - num / 2f, _descriptionWindow.transform.position.z);
			_descriptionWindow.GetComponent<WindowExpandedDescription>().SetButtonClosePosition();
		}
	}

	protected void ShrinkItem()
	{
		CloseDescriptionWindow();
		// Recomputes the relative index, so the list must not have scrolled since ExpandItem, or
		// the wrong items are moved back.
		if (_expandedItemId > -1)
		{
			int currentIndex = scrollList.GetCurrentIndex();
			for (int i = 0; i < _expandedItemId - currentIndex + 1; i++)
			{
				scrollList.GetItem(i).transform.Translate(0f, -_topItemsTranslate, 0f);
			}
			for (int j = _expandedItemId - currentIndex + 1; j < scrollList.Count; j++)
			{
				scrollList.GetItem(j).transform.Translate(0f, _bottomItemsTranslate, 0f);
			}
			IUIListObject item = scrollList.GetItem(_expandedItemId - currentIndex);
			if (item != null)
			{
				item.gameObject.SetActiveRecursively(true);
			}
			_expandedItemId = -1;
		}
	}

	protected void CloseDescriptionWindow()
	{
	}

	protected virtual float ShowWindowDescription(int index)
	{
		return 0f;
	}

	protected virtual void RefreshScrollList()
	{
		// Frees items while an expansion may still be recorded; callers that expanded an item
		// should shrink it first.
		scrollList.FreeItems();
		scrollList.ScrollToItemIndexInstantly(0);
	}
}
