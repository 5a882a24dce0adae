using System;
using System.Collections.Generic;
using UnityEngine;

public class PageScrollList : MonoBehaviour
{
	public GameObject _itemPrefab;
	public UIScrollList.ORIENTATION orientation = UIScrollList.ORIENTATION.HORIZONTAL;
	public Vector2 viewableArea;
	public float itemSize;
	public float extraEndSpacing;
	public bool controlIsEnabled = true;
	public GameObject mover;

	public Action<IUIObject, int> EventFillData;
	public Action<IUIObject, int> EventFreeData;

	private List<PageListItemContainer> _items = new List<PageListItemContainer>();
	private int _totalCount = 0;
	private int _currentIndex = 0;
	private float _scrollPos = 0f;
	private float _centerOffset = 0f;
	private bool _canScroll = true;

	private bool _scrolling = false;
	private float _scrollFrom;
	private float _scrollTo;
	private float _scrollTime;
	private float _scrollDuration;
	private Action<IUIListObject> _itemSnapped;
	private Action _scrollFinished;

	public bool CanScroll
	{
		get { return _canScroll; }
		set { _canScroll = value; }
	}

	public int Count
	{
		get { return _items.Count; }
	}

	private bool horizontal
	{
		get { return orientation == UIScrollList.ORIENTATION.HORIZONTAL; }
	}

	private float viewLength
	{
		get { return horizontal ? viewableArea.x : viewableArea.y; }
	}

	private float contentLength
	{
		get { return _totalCount * itemSize + extraEndSpacing * 2f; }
	}

	private int poolSize
	{
		get
		{
			if (itemSize <= 0f)
			{
				return _totalCount;
			}
			return Mathf.Min(_totalCount, Mathf.CeilToInt(viewLength / itemSize) + 1);
		}
	}

	private void Awake()
	{
		if (mover == null)
		{
			mover = new GameObject("Mover");
			mover.transform.parent = transform;
			mover.transform.localPosition = Vector3.zero;
		}
	}

	private void Update()
	{
		if (!_scrolling)
		{
			return;
		}
		_scrollTime += Time.deltaTime;
		float t = Mathf.Clamp01(_scrollTime / _scrollDuration);
		SetScrollPosition(_scrollFrom + (_scrollTo - _scrollFrom) * t);
		if (t >= 1f)
		{
			_scrolling = false;
			OnScrollFinished();
		}
	}

	public void Init(int count)
	{
		_totalCount = count;
		_centerOffset = 0f;
		SetScrollPosition(_scrollPos);
	}

	public void FreeItems()
	{
		_scrolling = false;
		foreach (PageListItemContainer item in _items)
		{
			FreeItem(item);
			item.transform.parent = null;
			item.gameObject.SetActiveRecursively(false);
			Destroy(item.gameObject);
		}
		_items.Clear();
	}

	public void ResetDefaults()
	{
		_scrolling = false;
		_centerOffset = 0f;
		SetScrollPosition(0f);
	}

	public void RefreshListItems()
	{
		foreach (PageListItemContainer item in _items)
		{
			int index = item.itemIndex;
			if (index >= 0)
			{
				FreeItem(item);
				FillItem(item, index);
			}
		}
	}

	public void CenterItems()
	{
		_centerOffset = Mathf.Max(0f, (viewLength - contentLength) / 2f);
		UpdatePositions();
	}

	public void ScrollToItemIndexInstantly(int index)
	{
		_scrolling = false;
		SetScrollPosition(index * itemSize);
	}

	public void ScrollToItemIndex(int index, float time)
	{
		_scrollFrom = _scrollPos;
		_scrollTo = ClampScroll(index * itemSize);
		_scrollTime = 0f;
		_scrollDuration = time;
		_scrolling = time > 0f;
		if (!_scrolling)
		{
			SetScrollPosition(_scrollTo);
			OnScrollFinished();
		}
	}

	public void AddItemSnappedDelegate(Action<IUIListObject> del)
	{
		_itemSnapped += del;
	}

	public void AddItemScrollFinished(Action action)
	{
		_scrollFinished += action;
	}

	public void RemoveItemScrollFinished(Action action)
	{
		_scrollFinished -= action;
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= _items.Count)
		{
			return null;
		}
		return _items[index];
	}

	public List<IUIListObject> GetItems()
	{
		List<IUIListObject> items = new List<IUIListObject>();
		foreach (PageListItemContainer item in _items)
		{
			items.Add(item);
		}
		return items;
	}

	public T FindItemByIndex<T>(int index) where T : Component
	{
		foreach (PageListItemContainer item in _items)
		{
			if (item.itemIndex == index)
			{
				return item.GetComponent<T>();
			}
		}
		return null;
	}

	public int GetCurrentIndex()
	{
		return _currentIndex;
	}

	public int GetTotalItemsCount()
	{
		return _totalCount;
	}

	public float GetItemSize()
	{
		return itemSize;
	}

	public float GetAutoScrollMoverLeft()
	{
		return transform.TransformPoint(AxisVector(SlotPosition(0) + _centerOffset)).x;
	}

	private void OnScrollFinished()
	{
		if (_itemSnapped != null)
		{
			int snapped = itemSize > 0f ? Mathf.RoundToInt(_scrollPos / itemSize) : 0;
			_itemSnapped(GetItem(snapped - _currentIndex));
		}
		if (_scrollFinished != null)
		{
			_scrollFinished();
		}
	}

	private float ClampScroll(float position)
	{
		return Mathf.Clamp(position, 0f, Mathf.Max(0f, contentLength - viewLength));
	}

	private float SlotPosition(int index)
	{
		return -viewLength / 2f + extraEndSpacing + index * itemSize + itemSize / 2f;
	}

	private Vector3 AxisVector(float position)
	{
		return horizontal ? new Vector3(position, 0f, 0f) : new Vector3(0f, -position, 0f);
	}

	private void SetScrollPosition(float position)
	{
		_scrollPos = ClampScroll(position);
		int first = itemSize > 0f ? Mathf.FloorToInt(_scrollPos / itemSize) : 0;
		_currentIndex = Mathf.Clamp(first, 0, _totalCount - poolSize);

		while (_items.Count > poolSize)
		{
			PageListItemContainer item = _items[_items.Count - 1];
			_items.RemoveAt(_items.Count - 1);
			FreeItem(item);
			Destroy(item.gameObject);
		}
		while (_items.Count < poolSize)
		{
			_items.Add(CreateItem());
		}

		for (int i = 0; i < _items.Count; i++)
		{
			int index = _currentIndex + i;
			if (_items[i].itemIndex != index)
			{
				FreeItem(_items[i]);
				FillItem(_items[i], index);
			}
		}
		UpdatePositions();
	}

	private void UpdatePositions()
	{
		mover.transform.localPosition = AxisVector(_centerOffset - _scrollPos);
		foreach (PageListItemContainer item in _items)
		{
			item.transform.localPosition = AxisVector(SlotPosition(item.itemIndex));
		}
	}

	private PageListItemContainer CreateItem()
	{
		GameObject go = Instantiate(_itemPrefab) as GameObject;
		go.name = _itemPrefab.name;
		go.transform.parent = mover.transform;
		go.transform.localPosition = Vector3.zero;
		PageListItemContainer item = go.GetComponent<PageListItemContainer>();
		if (item == null)
		{
			item = go.AddComponent<PageListItemContainer>();
		}
		item.itemIndex = -1;
		return item;
	}

	private void FillItem(PageListItemContainer item, int index)
	{
		item.itemIndex = index;
		if (EventFillData != null)
		{
			EventFillData(item, index);
		}
	}

	private void FreeItem(PageListItemContainer item)
	{
		if (item.itemIndex >= 0 && EventFreeData != null)
		{
			EventFreeData(item, item.itemIndex);
		}
		item.itemIndex = -1;
	}
}
