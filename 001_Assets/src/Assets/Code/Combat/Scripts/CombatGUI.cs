/*
 * Drives the combat HUD: the bar's buttons, the wave and turn titles, and the result, revive,
 * forfeit, options and auto-fight popups. Combat logic reports each phase through the On...Visual
 * methods. Most of these call EnableCollider, which moves a blocking plane in front of or away
 * from the field, so taps reach the field only during the player's turn. Each pausing popup saves
 * TimeBooster.timeScale and sets Time.timeScale to 0. Every button of that popup restores the
 * saved value.
 */
using Zenmetor.Localization;
using UnityEngine;

public class CombatGUI : MonoHelper
{
	public CombatBar bar;
	public CombatBlockInput buttonBlock;
	public PopupBankMini popupBankMiniPrefab;

	public GameObject[] gangsterGUIPrefabs;

	private System.Action _actionForfeit;
	private System.Action _actionAutoFight;

	private CombatCamera _animatedCamera;
	private bool _showCheats = false;
	private bool _optionsActive = false;
	public bool showForfeit = true;

	private float _beforeOptionsTimeScale = 1f;
	private float _finishLoseAnimationDelay = 2f;

	public OnCompleteScreen onCompleteScreen;

	/// <summary>
	/// Z distances: the blocker sits at blockDistance (1000 - 50 = 950) when on and at -1100 when
	/// off. ShowBankMini moves the whole GUI to z = -1100, and popups are lifted to
	/// aboveAllDistance.
	/// </summary>
	public static float hideDistance = 1100;
	public static float showDistance = 1000;
	public static float aboveAllDistance = 200;
	public static float blockDistance = showDistance - 50;

	/// <summary>
	/// Static hook for a game restart: if a CombatGUI exists in the scene, it closes every open
	/// window.
	/// </summary>
	static public void OnRestartGame()
	{
		CombatGUI gui = FindObjectOfType(typeof(CombatGUI)) as CombatGUI;
		if(gui)
		{
			gui.LeaveCombatVisual();			
		}
	}
	
	void Awake ()
	{
		bar.OnAwake(gangsterGUIPrefabs);
		_animatedCamera = Camera.main.GetComponent<CombatCamera>();
	}

	public void OnAwake(System.Action nextTurnAction, System.Action cancelOrdersAction, System.Action actionForfeit, System.Action actionAutoFight)
	{
		bar.buttonNextTurn.SetAction(nextTurnAction);
		_actionForfeit = actionForfeit;

		bar.ShowGangsterButtons(false, false);

		EnableCollider(true, "Wait Fade...");
		// Victory defaults to CompleteScreen. Because this is a public field, it can be replaced
		// after this call.
		onCompleteScreen = CompleteScreen;
		_actionAutoFight = actionAutoFight;
	}

	void Start()
	{
		bar.menuButton.SetAction (ShowOptions);
	}

	void Update()
	{		
		// Syncs the cheats panel with _showCheats only when the two differ. It then re-lays the
		// bar buttons according to whether the menu button is active.
		if(_showCheats != bar.cheats.active )
		{
			bar.cheats.SetActiveRecursively(_showCheats);
			if(bar.menuButton)
			{
				bar.SwitchButtons(bar.menuButton.gameObject.active); 
			}		
		}

		// Ignored until the tutorial is completed. An open card action panel is closed first;
		// otherwise options open and the key is marked as handled.
		if(GameManager.instance.IsBackKeyPressed(true) && Tutorial.Completed())
		{
			if(bar.pvtCardActions.active)
			{
				bar.buttonClose.action();
			}
			else
				if(bar.menuButton != null && bar.menuButton.gameObject.active)
			{
				ShowOptions();
				GameManager.instance.backKeyIsHandled = true;
			}
		}
	}

	public void OnStartVisual(int wave, int wavesNumber, int turn, System.Action onPositionChanged)
	{
		bar.SwitchButtons(true);
		bar.OnWaveChanged(wave, wavesNumber);
		bar.OnDropChanged();
		// Counts as the last wave only when there are at least two waves. With wavesNumber 3, wave
		// 2 is last; with wavesNumber 1, wave 0 is not.
		bool isLastWave = (wave == wavesNumber - 1 && wave != 0);

		StartCoroutine(_animatedCamera.WaitTickAndStartWave(!isLastWave, isLastWave, onPositionChanged));
	}

	public void OnStartWaveVisual (int wave, int wavesNumber)
	{
		bool isLastWave = (wave == wavesNumber - 1 && wave != 0);
		string title = isLastWave? Strings.GetString("IDS_TEXTS_WAVE_BOSS"): Strings.GetString("IDS_TEXTS_WAVE")+" "+(wave+1);
		bar.SetTitleText (title);
		
		EnableCollider(true, "Wait Runners...");
	}

	public void OnFinishRunVisual()
	{
		bar.SetTitleText (string.Empty);
	}

	public void OnPrepareTurnVisual (int turn, int side)
	{
		bar.SetTitleText (Strings.GetString(side == CombatSpawner.ourSide? "IDS_TEXTS_COMBAT_SIDE_PLAYER": "IDS_TEXTS_COMBAT_SIDE_ENEMY"));
		EnableCollider(false, string.Empty);
	}

	public void OnStartAIVisual(string tactic, int side)
	{				
		EnableCollider(true, side == CombatSpawner.ourSide? "Wait Auto": "Wait Enemy " + tactic + "...");
	}

	/// <summary>
	/// Writes the caller's delay: 0 after a won wave that isn't the last, 2.75 from CompleteScreen
	/// after the final victory, and 2 seconds, with the lose popup, after a loss.
	/// </summary>
	public void OnResultVisual(bool wasVictory, bool isLastWave, ref float delay)
	{
		EnableCollider(true, isLastWave? "Wait finish combat...": "Wait Next Wave...");
		delay = 0f;

		if(isLastWave || !wasVictory)
		{
			if (wasVictory)
			{
				Tutorial.FinishFunctionIfExist("ShowTipWhileCombat");
				Tutorial.FinishFunctionIfExist("WaitTapCombatScreen");
				onCompleteScreen(ref delay);
			}
			else
			{
				delay = _finishLoseAnimationDelay;

				PopupMessage popupLose = WindowManager.instance.ShowWindow<PopupMessage>("PopupMessage");
				popupLose.SetData(Strings.GetString("IDS_TEXTS_FIGHT_LOSE"));
			}
		}
	}

	/// <summary>
	/// Default victory screen. It tints the popup with the current map's colour, or null when no
	/// map is current.
	/// </summary>
	public void CompleteScreen(ref float delay)
	{
		PopupComplete popup = WindowManager.instance.ShowWindow<PopupComplete>("PopupComplete");
		delay = 2.75f;
		
		CardMap currentMap = GameManager.instance.GetCurrentMap();
		DataGangsterColor color = currentMap == null ? null : currentMap.data.color;
		popup.SetData(color, Strings.GetString("IDS_TEXTS_FIGHT_WIN"), Strings.GetString("IDS_TEXTS_FIGHT_WIN_END"));
	}

	public void OnKillGangsterVisual ()
	{
		bar.OnDropChanged();
	}

	public void OnAskReviveVisual (System.Action reviveAction, System.Action refuseReviveAction, DataBuilding house)
	{
		// While any window is open this returns at once, so neither revive action is invoked.
		if(WindowManager.instance.OpenedWindowCount() != 0) return;

		Money cost = Helpers.GetReviveCost();
		string strMessage = Strings.GetStringFormat("IDS_TEXTS_CONFIRM_REVIVE", cost.ToIconString());

		CardMap currentMap = GameManager.instance.GetCurrentMap();
		// Weekly special maps build a gangster card from the first special tag, split on '=' with
		// the first piece as the gangster name.
		if(currentMap != null && currentMap.data.specialWeekly)
		{
			PopupRevive popup = WindowManager.instance.ShowWindow<PopupRevive>("PopupRevive");
			string[] gangsterName = currentMap.data.specialTags[0].Split(new char[]{'='});
			CardGangster gangster = CardGangster.CreateGangsterCard(gangsterName[0],Utils.GetParamFromArray(gangsterName, 1, 1) ,0,1,0);
			string addMessage = string.Empty;
			if(house != null && !string.IsNullOrEmpty(house.info))
			{
				// The house info is a format string. It receives the gangster's name wrapped in
				// its colour tag and followed by a reset to white.
				addMessage = Strings.GetStringFormat( house.info, gangster.data.color.nameColor+Strings.GetString(gangster.data.name)+ Consts.STR_COLOR_TEXT_WHITE);
			}

			popup.SetData(gangster, addMessage, strMessage);

			popup.actionRevive = reviveAction;
			popup.actionReviveRefuse = refuseReviveAction;
		}
		else
		{
			PopupSimple popupSimple = WindowManager.instance.ShowSimplePopup();
			popupSimple.Init(strMessage, null,
			                 Strings.GetString("IDS_TEXTS_BTN_YES"), reviveAction,
			                 Strings.GetString("IDS_TEXTS_BTN_NO"), refuseReviveAction,
			                 2);
		}			
	}

	/// <summary>
	/// Pauses while the question is open. Both answers restore the saved scale, and Yes then calls
	/// the forfeit action.
	/// </summary>
	void AskForForfeitCombat()
	{
		_beforeOptionsTimeScale = TimeBooster.timeScale;
		Time.timeScale = 0;
		PopupSimple popup = WindowManager.instance.ShowSimplePopup();
		popup.Init(Strings.GetString("IDS_TEXTS_COMBAT_CONFIRM_FORFEIT"), string.Empty,
		           Strings.GetString("IDS_TEXTS_BTN_YES"), () => {
			Time.timeScale = _beforeOptionsTimeScale;
			_actionForfeit();
		},
		           Strings.GetString("IDS_TEXTS_BTN_NO"), () => {
			Time.timeScale = _beforeOptionsTimeScale;
		},
		           2);		
	}

	public void ShowBankMini(Money money, System.Action OnBankClosed)
	{
		// Moves the combat GUI out of view while the mini bank is open. OnBankClosedVisual returns
		// it to the origin.
		transform.position = Vector3.back * hideDistance;
		PopupBankMini popup = WindowManager.instance.ShowWindow<PopupBankMini>(popupBankMiniPrefab);
		popup.SetData(money);
		popup.actionPopupClosed = OnBankClosed;
	}

	public void OnBankClosedVisual()
	{		
		transform.position = Vector3.zero;
	}

	public void LeaveCombatVisual()
	{
		WindowManager.instance.CloseAllWindows();		
	}
	
	public void OnCompleteTurnVisual (int turn, int side)
	{
		if(side == CombatSpawner.ourSide)
		{
			EnableCollider(true, "Wait Our Shooters...");
		}
		else
		{
			EnableCollider(true, "Wait Enemy Shooters...");
		}		
	}

	public void UpdateAbilityCointers(int[] counters)
	{
		bar.SetAbilityCounters(counters);
	}

	public void ShowGangstersList(int side, bool withGangsters)
	{
		// Won't open while the game is paused, so it never stacks on the options, forfeit or
		// auto-fight popups.
		if(Time.timeScale == 0)
		{
			return;
		}
		
		GangstersList popup = WindowManager.instance.ShowWindow<GangstersList>("GangstersList");
		_showCheats = false;
		popup.Fill(withGangsters? GangstersList.Types.GANGSTERS : GangstersList.Types.ABILITIES);		
		popup.side = side;
		WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
	}

	/// <summary>
	/// Opens only when no window is open and no scene is loading or fading in. PopupSettingsClosed
	/// swaps the menu glyph back and restores the time scale.
	/// </summary>
	public void ShowOptions()
	{
		if(WindowManager.instance && WindowManager.instance.OpenedWindowCount() == 0 && !GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn()) 
		{
			_beforeOptionsTimeScale = TimeBooster.timeScale;
			Time.timeScale = 0;
			bar.menuButton.SetText ('Ѭ'.ToString());
			_optionsActive = true;
			PopupSettings popup = WindowManager.instance.ShowWindow<PopupSettings>("PopupSettings");

			popup.SetData(showForfeit);
			popup.actionClose = PopupSettingsClosed;
			popup.actionSurrender = AskForForfeitCombat;
			WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
		}
	}

	void PopupSettingsClosed()
	{
		bar.menuButton.SetText ('ѯ'.ToString());
		_optionsActive = false;
		Time.timeScale = _beforeOptionsTimeScale;
	}

	/// <summary>
	/// Both buttons restore the saved time scale. Only activate runs the auto-fight action given to
	/// OnAwake.
	/// </summary>
	public void ShowAutoFightTutorial()
	{
		if(WindowManager.instance && WindowManager.instance.OpenedWindowCount() == 0 && !GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn()) 
		{
			_beforeOptionsTimeScale = TimeBooster.timeScale;
			Time.timeScale = 0;
			PopupSimple popup = WindowManager.instance.ShowWindow<PopupSimple>("PopupSimple");
			popup.Init(Strings.GetString("IDS_TEXTS_AUTORESOLVE_TUTORIAL_TITLE"),
			           Strings.GetString("IDS_TEXTS_AUTORESOLVE_TUTORIAL_TEXT"),
			           Strings.GetString("IDS_TEXTS_AUTORESOLVE_ACTIVATE_BUTTON"),
			           () => {
						Time.timeScale = _beforeOptionsTimeScale;
						if(_actionAutoFight != null) _actionAutoFight();
					});
			popup.InitCloseButton(() => {
				Time.timeScale = _beforeOptionsTimeScale;
			});
			popup.SetMessageAlignment(SpriteText.Alignment_Type.Left);
			popup.SetData();
			WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
		}
	}

	public void ShowAutoFightConfirm()
	{
		if(WindowManager.instance && WindowManager.instance.OpenedWindowCount() == 0 && !GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn()) 
		{
			_beforeOptionsTimeScale = TimeBooster.timeScale;
			Time.timeScale = 0;
			PopupSimple popup = WindowManager.instance.ShowWindow<PopupSimple>("PopupSimple");
			popup.Init(Strings.GetString("IDS_TEXTS_AUTORESOLVE_TITLE"),
			           Strings.GetString("IDS_TEXTS_AUTORESOLVE_TEXT"),
			           Strings.GetString("IDS_TEXTS_BTN_YES"), () => {
						Time.timeScale = _beforeOptionsTimeScale;
						if(_actionAutoFight != null) _actionAutoFight();
					},
			           Strings.GetString("IDS_TEXTS_BTN_NO"), () => {
						Time.timeScale = _beforeOptionsTimeScale;
					},
			           2);
			popup.SetData();
			WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
		}
	}

	/// <summary>
	/// When enabled, puts buttonBlock at z = 950 and disables next-turn; when disabled, moves it to
	/// -1100 and enables next-turn. The sub-bars shift back 50 while blocked, except for the two
	/// result waits, where they sit forward 50 as when unblocked.
	/// </summary>
	private void EnableCollider(bool enabled, string reason)
	{
		Vector3 pos = Vector3.zero;
		pos.z = enabled ? blockDistance : -hideDistance;

		bar.pvtSubBars.localPosition = (50 * (enabled && reason != "Wait finish combat..." && reason != "Wait Next Wave..." ? Vector3.back : Vector3.forward));

		bar.buttonNextTurn.SetEnable(!enabled);

		buttonBlock.transform.localPosition = pos;
		buttonBlock.debugText.Text = "";
	}
}
