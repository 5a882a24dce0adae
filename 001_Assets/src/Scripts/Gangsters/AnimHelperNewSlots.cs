using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

/// <summary>
/// Anim helper new slots.
/// </summary>
public class AnimHelperNewSlots : MonoHelper
{
	private float ANIM_DUR = 1.5f;
	private int NUM_ITEMS_FROM_END = 15;
	
	public PageScrollList scrollList;
	public List<SelectableCard> _gangsterList;
	
	public Action actionFinished;
	
	public void StartAnim(List<SelectableCard> gangsterList)
	{
		_gangsterList = gangsterList;
		// Go NUM_ITEMS_FROM_END slots before end
		if (scrollList.GetTotalItemsCount() > NUM_ITEMS_FROM_END)
		{
			// Jump instantly near the end so the animated scroll that follows covers at most 15
			// items.
			scrollList.ScrollToItemIndexInstantly(scrollList.GetTotalItemsCount() - NUM_ITEMS_FROM_END);
		}
		// The callback removes itself, so it runs once per StartAnim.
		scrollList.AddItemScrollFinished(StartShowNewSlotsAnimation2);
		// Scroll to reward card before last anim
		scrollList.ScrollToItemIndex(scrollList.GetTotalItemsCount() - 1, 1.0f);
		
		WindowManager.uiEnabled = false;
	}
		
	private CardGangsterView GetCard(int index)
	{
		// 2 gangsters per one list item
		int listItemIndex = index / 2 - scrollList.GetCurrentIndex();
		// 2 cells with animated children
		int cellIndex = index % 2;
		
		IUIListObject item = scrollList.GetItem(listItemIndex);
		// Get cells in list item		
		MultiPrefabsController mpc = (item as PageListItemContainer).GetComponent<MultiPrefabsController>();
		// Get card if current cell
		CardGangsterView card = mpc.GetCell<CardGangsterView>(cellIndex);
		return card;
	}
	
	private void StartShowNewSlotsAnimation2()
	{
		int lastItemIndex = _gangsterList.Count;
		// Show anim for 5 items (show some missing slot anim for extremaly many new slots!)
		for (int i = lastItemIndex - 1; i > lastItemIndex - 1 - 5; i--)
		{
			CardGangsterView sv = GetCard(i);
			GameObject fx = CreatePrefab("FX/SlotUnlock/SlotGlowFxPrefab", sv.transform);
			fx.animation.Play();
			
			Destroy(fx, ANIM_DUR);
		}
		scrollList.RemoveItemScrollFinished(StartShowNewSlotsAnimation2);
		// Input is restored only after the glow has had time to play.
		StartCoroutine(WaitAndUnlockUI(ANIM_DUR));
	}

	private IEnumerator WaitAndUnlockUI(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		WindowManager.uiEnabled = true;
	}
}
