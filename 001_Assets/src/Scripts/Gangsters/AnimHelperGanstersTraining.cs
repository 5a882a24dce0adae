/*
 * Plays a gangster card's training result in stages. The XP bar first fills from the old XP. If it
 * reaches the level requirement, it restarts from zero with the card's new XP while the card flips
 * and shines. Update runs only during training and drives the bar each frame. Once pending XP runs
 * out, it waits for the level-up animation, then re-enables UI, shows the info popup if the level
 * rose, and invokes actionTrainingFinished.
 */
using UnityEngine;
using System;

/// <summary>
/// Anim helper gansters training.
/// </summary>
public class AnimHelperGanstersTraining : MonoHelper
{
	private AnimatedXPBar barXP;
	
	private CardGangsterView _cardView;
	private CardGangster _card;
	private CardGangster _cardOld;
	private int _lbPoints;
	
	private bool _levelUpAnimFinished;
	private bool _trainFinished;
	
	public Action actionTrainingFinished;
	
	private void Awake()
	{
		// Update stays off until StartTrain switches it on.
		enabled = false;
		barXP = GetComponent<AnimatedXPBar>();
	}
	
	public void StartTrain(CardGangster card, CardGangster cardOld, int addXp, CardGangsterView cardView, int lbPoints)
	{
		_card = card;
		_cardOld = cardOld;		
		_cardView = cardView;
		_lbPoints = lbPoints;
		
		// Starts true so that training without a level-up finishes as soon as the bar stops.
		_levelUpAnimFinished = true;
		_trainFinished = false;
		
		// The last-level flag is true when the old level index is levelMax-1 or higher; the bar
		// then shows full with nothing to add.
		barXP.StartAnimation(cardOld.xp, addXp, (int)_card.GetRequiredXPForLevel(cardOld.levelIndex), cardOld.levelIndex >= _card.data.levelMax - 1);
		
		WindowManager.uiEnabled = false;
		
		enabled = true;
	}
	
	void Update()
	{
		if (_trainFinished)
		{
			// Wait till level up animation is finished
			if (_levelUpAnimFinished)
			{
				enabled = false;

				WindowManager.uiEnabled = true;
				
				if (_cardOld.levelIndex < _card.levelIndex)
				{
					PopupGangsterInfo popup = WindowManager.instance.ShowWindow<PopupGangsterInfo>("popupGangsterInfo");
					popup.SetData(_card, _cardOld, _lbPoints);
					Tutorial.TriggerStartEvolvePart(_card);
				}
				
				if (actionTrainingFinished != null) 
				{
					actionTrainingFinished();
				}

				Tutorial.FinishFunctionIfExist("WaitTraining");
			}
		}
		else
		{		
			barXP.UpdateAnimation();
			
			// Check if animation returned from 0->100 after level up and quit from here
			if (barXP.WasFinished())
			{
				_trainFinished = true;
			}
			// Check if animation returned from 0->100 after level up
			// and start animation from 0 -> rest
			else if (barXP.WasFilled())
			{
				// The bar reached the requirement with XP still pending, so it restarts from 0
				// toward the card's new XP. The false flag holds back finishing until
				// ShineAnimFinished.
				_levelUpAnimFinished = false;
				barXP.StartAnimation(0, _card.xp, (int)_card.GetRequiredXPForLevel(_card.levelIndex), _card.levelIndex >= _card.data.levelMax - 1);				
				ShowLevelUpAnim(); 				
			}	
		}
	}
	
	private void ShowLevelUpAnim()
	{
		_cardView.SetSide(false);
		_cardView.PlayAnim("AnimCardFullTurn", LevelUpAnimFinished);
	}
	
	private void LevelUpAnimFinished(CardGangster card)
	{
		// levelIndex is zero-based and is shown one-based.
		_cardView.SetInfoLevelStr(_card.levelIndex + 1);
		_cardView.textInfo.animation.Play();
		_cardView.PlayShineAnim("FX/Card/CardUnlockFxPrefab", ShineAnimFinished);
		AudioManager.Play("SoundFlash");
	}
	
	private void ShineAnimFinished(CardGangster card)
	{
		_levelUpAnimFinished = true;
	}
}
