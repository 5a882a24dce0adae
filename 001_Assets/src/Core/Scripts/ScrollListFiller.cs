/*
 * Lays out game objects in pages of columns × rows inside a UIScrollList. Each page is a generated
 * UIListItemContainer, items are placed on a grid centered in it, and the containers are then
 * added to the list. When the list snaps to a container, its index becomes the current page and
 * EventPageChanged fires. The sizing helpers set the viewable area, and Clear empties the list and
 * resets the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollListFiller : MonoBehaviour
{
	public UIScrollList scrollList;
	public int columns = 3;
	public int rows = 2;
	public float itemWidth = 90;
	public float itemHeight = 70;
	public bool pageSplit;
	public bool autoSize = true;
	public bool autoDimension;
	
	private List<UIListItemContainer> _containers = new List<UIListItemContainer>();
	private int _itemCount;
	private int _currentPage;
	public Action<int> EventPageChanged;
	
	private void Awake()
	{
		scrollList.AddItemSnappedDelegate(CalculateCurrentPage);
		if (autoSize) {
			FitScrollListSize();
		}
	}
	
	public void FitScrollListSize()
	{
		// Makes the viewable area exactly one page: 3 columns of 90 and 2 rows of 70 give 270 ×
		// 140.
		SetScrollListSize(scrollList, columns * itemWidth, rows * itemHeight);
	}
	
	public void SetScrollListWidth(float width)
	{
		SetScrollListSize(width, scrollList.viewableArea.y);
	}
	
	public void SetScrollListHeight(float height)
	{
		SetScrollListSize(scrollList.viewableArea.x, height);
	}
	
	/// <summary>
	/// Also resizes the collider to match, with a thin depth, refreshes the list camera and scrolls
	/// back to the first item.
	/// </summary>
	public void SetScrollListSize(float width, float height)
	{
		scrollList.viewableArea.x = width;
		scrollList.viewableArea.y = height;
		BoxCollider collider = scrollList.GetComponent<BoxCollider>();
		if (collider != null) {
			collider.size = new Vector3(scrollList.viewableArea.x, scrollList.viewableArea.y, 0.001f);
		}
		scrollList.UpdateCamera();
		scrollList.ScrollToItem(0, 0);
	}
	
	/// <summary>
	/// Only recomputes columns and rows, rounding down, so width 200 with item width 90 gives 2
	/// columns; the list itself is not resized.
	/// </summary>
	public void FitItemTableDimension(float width, float height)
	{
		columns = Mathf.FloorToInt(width / itemWidth);
		rows = Mathf.FloorToInt(height / itemHeight);
	}
	
	/// <summary>
	/// Sets only the viewable area, without the collider, camera or scroll updates that the
	/// two-argument overload does.
	/// </summary>
	public void SetScrollListSize(UIScrollList sl, float width, float height)
	{
		sl.viewableArea.x = width;
		sl.viewableArea.y = height;
	}
	
	public void AddItems(List<GameObject> list)
	{
		// Containers must exist before AddItem, which parents each item by its page index.
		CreateContainers(GetPageCount(list.Count));
		
		int i = 0;
		foreach (GameObject go in list) {
			AddItem(go, i++);
		}
		AddContainersToList();
	}
	
	
	public void AddItems(GameObject[] array)
	{
		CreateContainers(GetPageCount(array.Length));
		
		for (int i = 0; i < array.Length; i++) {
			AddItem(array[i], i);
		}
		AddContainersToList();
	}
	
	public void CenterList() // center items in a list if they fit on one page
	{
		if (_containers.Count == 1 && _itemCount * itemWidth < scrollList.viewableArea.x)
		{
			// Shifts the list right by half the unused width: 2 items of 90 in a 270 area move it
			// by 45.
			scrollList.transform.localPosition += Vector3.right * (scrollList.viewableArea.x - _itemCount * itemWidth) / 2;	
		}
	}
	
	public void Clear()
	{
		// Empties the list, destroys each container component and resets the count that page math
		// uses.
		scrollList.ClearList(true);
		foreach (UIListItemContainer cont in _containers) {
			cont.ScanChildren();
			DestroyImmediate(cont);
		}
		_containers.Clear();
		_itemCount = 0;
	}
	
	private int GetItemPerPage()
	{
		return columns * rows;
	}
	
	private int GetPageCount(int itemCount)
	{
		int perPage = GetItemPerPage();
		// Ceiling division: 7 items at 6 per page gives 2 pages, and 0 items gives 0.
		return (itemCount + perPage - 1) / perPage;
	}
	
	public int GetPageCount()
	{
		int perPage = GetItemPerPage();
		return (_itemCount + perPage - 1)/ perPage;
	}
	
	private void CalculateCurrentPage(IUIListObject item)
	{
		// Finds the snapped container's position in _containers; a container that is not found
		// yields the container count.
		UIListItemContainer cont = item as UIListItemContainer;
		int i = 0;
		foreach (UIListItemContainer _cont in _containers) {
			if (_cont == cont) {
				break;
			}
			i++;
		}
		_currentPage = i;
		if (EventPageChanged != null) {
			EventPageChanged(_currentPage);
		}
	}
	
	public int GetCurrentPage()
	{
		return _currentPage;
	}
	
	private void CreateContainers(int count)
	{
		for (int i = 0; i < count; i++) {
			GameObject go = new GameObject("Container" + i.ToString());
			_containers.Add(go.AddComponent<UIListItemContainer>());
		}
	}
	
	/// <summary>
	/// Horizontal lists fill each column top to bottom and vertical lists fill each row left to
	/// right, then the grid is centered on the container. For a vertical list with 3 columns, 2
	/// rows and 90 × 70 items, item 4 lands at x = 90 - 90 = 0 and y = -70 + 35 = -35.
	/// </summary>
	private void AddItem(GameObject go, int i)
	{
		_itemCount++;
		int itemPerPage = GetItemPerPage();
		int itemIndex = i % itemPerPage;
		int pageIndex = i / itemPerPage;
		go.transform.parent = _containers[pageIndex].transform;
		float x = itemWidth;
		float y = -itemHeight;
		
		if (scrollList.orientation == UIScrollList.ORIENTATION.HORIZONTAL) {
			x *= itemIndex / rows;
			y *= itemIndex % rows;
		} else {
			x *= itemIndex % columns;
			y *= itemIndex / columns;
		}
		
		x -= itemWidth * (columns - 1) / 2f;
		y += itemHeight * (rows - 1) / 2f;
		
		go.transform.localPosition = new Vector3(x, y, 0);
	}
	
	private void AddContainersToList()
	{
		// Each container is added as a list item, reset to local zero and rescanned so it picks up
		// the children placed in it.
		foreach (UIListItemContainer cont in _containers) {
			scrollList.AddItem(cont);
			cont.transform.localPosition = Vector3.zero;
			cont.ScanChildren();
		}
	}
	
	public void UpdateContent()
	{
		foreach (UIListItemContainer cont in _containers) {
			cont.ScanChildren();
		}
	}
}
