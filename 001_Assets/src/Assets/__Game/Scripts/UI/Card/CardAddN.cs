/*
 * Placeholder card whose selection button forwards a press to actionSelect when it is set.
 */
using System;
using UnityEngine;

public class CardAddN : MonoBehaviour
{
	public Action	actionSelect;
	
	public SelButtonView buttonSelection;

	
	void Awake()
	{
		buttonSelection.SetAction(OnSelect);
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
	
	}

	
	public void OnSelect()
	{
		if (actionSelect != null) actionSelect();
	}
	
}
