/*
 * Shows the result popup after a won combat: XP and cash received, the dropped gangsters in a
 * scroll list, and an animated XP bar. SetData reads profile.combatResult, queues any follow-up
 * popups (combat points, rate-me), builds the drop list and starts the StartAnimation coroutine.
 * When the bar finishes, either the rank-up popup opens, whose close callback is FinishRewardAnim,
 * or FinishRewardAnim runs at once. That shows the district reward if a map was just completed.
 * Closing clears profile.combatResult, so every later reader depends on SetData having cached
 * _result first.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.ASocial;

public class PopupPostCombat : WindowBackground
{
	public SpriteText textResult;
	public SpriteText textDistrictReward;
	public SpriteText textXpRecieved;
	public SpriteText textCashRecieved;
	public AnimatedXPBar barXP;
	public SlicedSprite frameGray;
	public System.Action actionPopupClosed;
	public PageScrollList scrollListDrops;
	public SlicedButtonView buttonOk;

	private GameManager         _gameManager;
	private PlayerProfile       _profile;
	private CombatResult        _result;
	private List<SelectableCard>	_gangsterList = new List<SelectableCard>();
	
	void Awake()
	{
		scrollListDrops.viewableArea.x = Utils.GetUICameraWidth();
		scrollListDrops.EventFillData = EventFillGangsters;
		scrollListDrops.EventFreeData = EventFreeGangsters;
		
		buttonOk.SetAction(OnOk);
	}
	
	void Start()
	{
		frameGray.SetWidth(Utils.GetUICameraWidth());
	}

	
	/// <summary>
	/// The district number is 1-based: captureOrder 0 gives "_1". Districts above 36 report
	/// nothing. The achievement goes to the Amazon service on Amazon builds and to Play Games
	/// services otherwise.
	/// </summary>
	private void GameCenterAchieve(CardMap card)
	{
		int districtNumber = card.data.captureOrder + 1;
		if (districtNumber <= 36)
		{
			if (AJavaTools.Properties.IsBuildAmazon())
			{
				Amazon.UpdateProgress("BTG2_ACHIEVE_CONQUERED_DISTRICT_" + districtNumber, 100.0f);
			}
			else 
			{
			    PlayGameServices.UnlockAchievement("BTG2_ACHIEVE_CONQUERED_DISTRICT_" + districtNumber);
			}

            if (SessionMFacade.Supported)
            {
                SessionMFacade.LogAction("BTG_ACHIEVE_DISTRICT_CONQUERED");
            }
		}
	}
	
	/// <summary>
	/// The first bar segment starts from the old XP and is scaled by the requirement taken at index
	/// oldPlayerLevel - 1. The bar starts before the wait so it is already set up when scenes
	/// finish loading or fading in.
	/// </summary>
	private IEnumerator StartAnimation()
	{
	    int oldRequiredXP = _profile.GetRequiredXPForLevel(_result.oldPlayerLevel - 1);
		barXP.StartAnimation(_result.oldPlayerXP, _result.addedXP, oldRequiredXP, (_result.oldPlayerLevel >= _profile.levelMax));
		
		while (_gameManager.sceneManager.AreScenesLoadingOrFadeIn())
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		// UI input is turned off only while the bar runs and is turned back on after the loop.
		WindowManager.uiEnabled = false;

		while (true)
		{
			barXP.UpdateAnimation();
			
			if (barXP.WasFinished())
			{
				if (_result.oldPlayerLevel < _profile.level)
				{
					ShowLevelUpAnim();
				}
				else
				{
					FinishRewardAnim();
				}
				break;
			}
			
			// A filled bar means a level was crossed. The bar restarts from 0 toward the current
			// XP and required XP of the new level, and the loop keeps running until WasFinished.
			if (barXP.WasFilled())
			{
				barXP.StartAnimation(0, _profile.xp, _profile.requiredXP, (_profile.level >= _profile.levelMax));
			}
			
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		
		WindowManager.uiEnabled = true;
		yield return null;
	}
	
	/// <summary>
	/// FinishRewardAnim is handed to the rank-up popup as its close callback, so the district
	/// reward appears only after the player closes that popup.
	/// </summary>
	private void ShowLevelUpAnim()
	{
		AudioManager.Play("SoundLevelUp");
		string textRank = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_NEW_RANK", _profile.level);
		string textReward = GetRewardForLevel("IDS_TEXTS_POSTCOMBAT_RANK_UP_REWARD", _profile.levelIndex);
		string textNextReward = GetRewardForLevel("IDS_TEXTS_POSTCOMBAT_NEXT_RANK_REWARD", _profile.levelIndex + 1);
		
		PopupRankUp popup = WindowManager.instance.ShowWindow<PopupRankUp>("PopupRankUp");
		popup.SetData(textRank, textReward, textNextReward);
		popup.actionClosed = FinishRewardAnim;
	}
	
	/// <summary>
	/// Compares level table rows levelIndex - 1 and levelIndex, and builds one line each for a
	/// larger friend list, more energy and a non-empty reward, joined by newlines. For example,
	/// friends going from 10 to 12 with power and reward unchanged gives only the friend line with
	/// 2. An index above levelIndexMax returns the max-level text and does not use strDesc.
	/// </summary>
	private string GetRewardForLevel(string strDesc, int levelIndex)
	{
		string data = string.Empty;
 
		if (levelIndex > _profile.levelIndexMax)
		{
			data = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_POSTCOMBAT_MAX_LEVEL_REACHED");
		}
		else
		{
			DataLevel curLevel = _profile.levelTable[levelIndex - 1];
			DataLevel newLevel = _profile.levelTable[levelIndex];
			
			if (newLevel.friends > curLevel.friends)
			{
				data += Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_POSTCOMBAT_REWARD_FRIEND_LIST", (newLevel.friends - curLevel.friends));
			}
			if (newLevel.power > curLevel.power)
			{
				if (!string.IsNullOrEmpty(data))
				{
					data += "\n";
				}
				data += Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_POSTCOMBAT_REWARD_ENERGY", (newLevel.power - curLevel.power));
			}
			if (newLevel.reward.sum > 0)
			{
				if (!string.IsNullOrEmpty(data))
				{
					data += "\n";
				}
				data += newLevel.reward.ToIconString();
			}
			data = Zenmetor.Localization.Strings.GetStringFormat(strDesc, data);
		}

		return data;
	}
	
	/// <summary>
	/// Reports a district unlock to analytics, shows the map's reward with the yellow and white
	/// colour tags, reports the achievement and then plays the text animation.
	/// </summary>
	private void ShowDistrictRewardAnim()
	{
		textDistrictReward.gameObject.SetActiveRecursively(true);

        CardMap map = _profile.combatResult.mapJustCompleted;

		GameAnalytics.DistrictUnlock(map.id, GameManager.instance.profile.level);

	    textDistrictReward.Text = Zenmetor.Localization.Strings.GetStringFormat(
									"IDS_TEXTS_DISTRICT_COMPLETED",
									Consts.STR_COLOR_TEXT_YELLOW,
									Consts.STR_COLOR_TEXT_WHITE,
									map.data.reward.ToIconString(true));
		GameCenterAchieve(map);
		textDistrictReward.animation.Play();
	}
	
	/// <summary>
	/// This is the single end point of the reward flow. The tutorial step "WaitDistrictRewardAnim"
	/// is finished whether or not a district was completed.
	/// </summary>
	private void FinishRewardAnim()
	{
		if (_profile.combatResult.mapJustCompleted != null)
		{
			ShowDistrictRewardAnim();
		}
		
		Tutorial.FinishFunctionIfExist("WaitDistrictRewardAnim");
	}

	/// <summary>
	/// If there is no combat result, the method returns after the tutorial step. No texts, list or
	/// animation are set up in that case.
	/// </summary>
	public override void SetData()
	{
		Tutorial.FinishFunctionIfExist("WaitPostCombat");
		_gameManager = GameManager.instance;
		_profile = _gameManager.profile;
		_result = GameManager.instance.profile.combatResult;
        if (_result == null)
            return;

		textResult.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_POSTCOMBAT_WIN");
		
		if (_profile.levelUpped)
		{
			GameManager.instance.profile.levelUpped = false;
		}
		textXpRecieved.Text      = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_XP_RECIEVED", _result.addedXP);
		textCashRecieved.Text    = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_CASH_RECIEVED", _result.AddedMoney.ToIconString(true));

	    if (_result.Partner != null)
        {
            if ((_result.Partner.GetRelation() == Relation.EXPLORER) || (_result.pointsWereRecieved))
            {
                // The queued popup may run after OnCloseWindow has nulled profile.combatResult, so
                // the result is kept in a local that the lambda captures.
                CombatResult rCurrentCombatResult = GameManager.instance.profile.combatResult;
                System.Action popupCoopCombatPointsParticipatedAction = () =>
                {
                    PopupCombatPoints popup = WindowManager.instance.ShowWindow<PopupCombatPoints>("PopupCombatPoints");
                    popup.SetData(rCurrentCombatResult.Partner, rCurrentCombatResult.pointsWereRecieved);
                };
                WindowManager.instance.AddWindowToQueue(popupCoopCombatPointsParticipatedAction);
            }
        }

	    // The rate-me prompt is queued only after a district was completed, never on TStore
	    // builds, and only while the profile is still UnRated. Both the accept and cancel choices
	    // set RatedOrCanceled and save, so the prompt does not come back. "Later" passes no action
	    // and leaves the state as it was.
	    if (!AJavaTools.Properties.IsBuildTStore() && (_profile.combatResult.mapJustCompleted != null))
        {
            if (GameManager.instance.profile.RateMeState == PlayerProfile.RateMeStateType.UnRated)
            {
                System.Action rateMePopupAction = () =>
                {
                    // Show popup
                    string rateMeText = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RATE_ME_TEXT");
                    if (!AJavaTools.Properties.IsBuildAmazon())
                        rateMeText += "\n" + string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RECEIVE_ZENMETOR_CREDITS"), 5);
                    WindowManager.instance.ShowSimplePopup().
                    Init(/*Header*/	Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RATE_ME_HEADER"), 
                    /*Text*/			rateMeText,
                    /*ButtonText*/		Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RATE_ME_ACCEPT"), 
                    delegate(){
                        GameManager.instance.profile.RateMeState = PlayerProfile.RateMeStateType.RatedOrCanceled;
                        GameManager.instance.SaveProgress();
                        // Process points reward
                        if (AJavaTools.Properties.IsBuildGoogle())
                        {
                            GameManager.instance.profile.AddMoney(new Money(0, 5), GWalletTransaction.CREDIT_IN_GAME_AWARD, "Incentivized Rate Me");
                        }
                        UnityEngine.Application.OpenURL(AJavaTools.Internet.GetGameURL());
                    }, 
                    /*ButtonText*/      Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RATE_ME_LATER"), null, 
                    /*ButtonText*/		Zenmetor.Localization.Strings.GetString("IDS_TEXTS_RATE_ME_CANCEL"), 
                    delegate(){
                        GameManager.instance.profile.RateMeState = PlayerProfile.RateMeStateType.RatedOrCanceled;
                        GameManager.instance.SaveProgress();
                    }, 
                    /*Texture*/         3
                    );
                };
                WindowManager.instance.AddWindowToQueue(rateMePopupAction);
            }
        }
        
			
		textDistrictReward.gameObject.SetActiveRecursively(false);
		Bot.ReactionIfPlanned("WaitPostCombat");
		RefreshContent();
		StartCoroutine(StartAnimation());
	}
	
	private void RefreshContent()
	{
		CreateGangsterList();
		InitScrollListGangsters();
	}

	public override void ReleaseData()
	{
		scrollListDrops.FreeItems();
	}
	
	private void InitScrollListGangsters()
	{
		scrollListDrops.FreeItems();
		scrollListDrops.Init(_gangsterList.Count);
		scrollListDrops.ScrollToItemIndexInstantly(0);
	}
	
	private void CreateGangsterList()
	{		
		_gangsterList.Clear();
		// The drop id list and the drop level list are read at the same index i, so the two lists
		// are expected to have the same length and order.
		for (int i = 0; i < _result.GetDropCharIds().Count; i++)
		{
		    CardGangster card = CardGangster.CreateGangsterCard(_result.GetDropCharIds()[i]);
		    card.level = _result.GetDropCharLevels()[i];

		    _gangsterList.Add(new SelectableCard(card));
		}
	}
	
	/// <summary>
	/// A null actionRefreshFav keeps a favourite toggle on a dropped card from calling back into
	/// this window.
	/// </summary>
	private void EventFillGangsters(IUIObject container, int index)
	{
		CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		card.SetData(_gangsterList[index]);
		card.actionRefreshFav = null;
	}
	
	private void EventFreeGangsters(IUIObject container, int index)
	{
		CardGangsterView card = container.gameObject.GetComponent<CardGangsterView>();
		card.ReleaseData();
	}
	
	public void OnOk()
	{
		Close();
		Tutorial.ScrollToFunctionIfExist("ShowTip");
		Tutorial.FinishFunctionIfExist("ShowTip");
	}
	
	/// <summary>
	/// The ad placement name is built from the result before combatResult is cleared. The cleared
	/// result is what prevents a queued action or a later SetData from reusing this combat.
	/// </summary>
	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		CombatResult tmprslt = _profile.combatResult;
		if (tmprslt != null)
        {
            string startName = "win_combat_" + tmprslt.Name;
            _gameManager.ShowPlayhaven(startName, true);
        }
		_profile.combatResult = null;
		_gangsterList.Clear();
		ReleaseData();
		CallAction(ref actionPopupClosed);
	}
};
