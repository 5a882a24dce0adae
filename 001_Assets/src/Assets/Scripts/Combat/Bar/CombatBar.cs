/*
 * Drives the combat HUD bar. OnAwake builds one GangsterGUI button for each side and slot.
 * UpdateGangsterButtons sets the enabled, visible and highlighted state of the attack, cover,
 * support, info and ability buttons for the selected gangster. SetAbilityCounters slides the buff
 * counter panels in or out, and other methods update the wave, drop and title texts. Button labels
 * come from Strings keys. blockedButtons hides a button when it contains that button's name, and
 * the ability button calls the actionAblity delegate.
 */
using System;
using System.Collections;
using Zenmetor.Localization;
using UnityEngine;

using Random = UnityEngine.Random;

public class CombatBar : MonoBehaviour {
	public SlicedButtonView buttonNextTurn;
	public SlicedButtonView buttonClose;
	public CombatButtonView buttonAttack;
	public CombatButtonView buttonCover;
	public CombatButtonView buttonSupport;
	public CombatButtonView buttonInfo;
	public CombatButtonView buttonAbility;
	public SlicedSprite imageButtonAbilitySelection;
	public UIButton buttonCancel;
	public Action actionAblity;
	public SlicedButtonView menuButton;
	public SlicedButtonView autoFightButton;
	public GameObject pvtCardActions;
	public GameObject cheats;
	public Transform pvtFlyingTexts;
	public Transform pvtSubBars;
	public SpriteText textTitle;
	public SpriteText textTitleShadow;
	public SpriteText textWaveCount;
	public SpriteText textCardsDrop;
	public SpriteText[] textCounters;
	public SlicedSprite[] imageAbilityIcons;
	public GameObject[] pvtAbilities;
	/// <summary>
	/// Indexed [side][slot], with two sides and CombatSpawner.gangstersNumber slots each.
	/// </summary>
	public GangsterGUI[][] gangsterGuis = new GangsterGUI[2][];
	public Transform[] pvtGangstersButtons = new Transform[2];

	public void OnAwake(GameObject[] gangsterGUIPrefabs) {
		for (int i = 0; i < 2; i++) {
			gangsterGuis[i] = new GangsterGUI[CombatSpawner.gangstersNumber];
			for (int j = 0; j < CombatSpawner.gangstersNumber; j++) {
				// Each side uses its own prefab. Buttons are named ButtonEnemyN or ButtonCharN
				// with N counted from 1, and each is placed under the child "ButtonN" of that
				// side's anchor.
				gangsterGuis[i][j] = (Instantiate (gangsterGUIPrefabs [i]) as GameObject).GetComponent<GangsterGUI> ();
				gangsterGuis[i][j].name = ((i == CombatSpawner.enemySide) ? "ButtonEnemy" : "ButtonChar") + (j + 1);
				gangsterGuis[i][j].sideId = i;
				gangsterGuis[i][j].SpawnInGUI(pvtGangstersButtons[i].FindChild("Button" + (j + 1)), this);
			}
		}
		OnShowInfoButtons(false);
		SetTitleText(string.Empty);
		buttonAbility.SetAction(OnAbility);
	}

	public void SetGuisAction(Action<int, int> action) {
		for (int i = 0; i < 2; i++) {
			for (int j = 0; j < CombatSpawner.gangstersNumber; j++) {
				// The handler receives the side and slot of the pressed button.
				gangsterGuis[i][j].selectButton.SetAction(action, i, j);
			}
		}
	}

	public void SetAbilityCounters(int[] counters) {
		// Expects the GetCounters layout: the first panel shows ours when either of our counters
		// is positive, and the second panel shows the enemy's.
		if (counters[0] > 0 || counters[1] > 0) {
			StartCoroutine(PlayAppearAnim(true, pvtAbilities[0].transform, Sides.ATTACKER));
		} else {
			StartCoroutine(PlayAppearAnim(false, pvtAbilities[0].transform, Sides.ATTACKER));
		}
		if (counters[2] > 0 || counters[3] > 0) {
			StartCoroutine(PlayAppearAnim(true, pvtAbilities[1].transform, Sides.DEFENDER));
		} else {
			StartCoroutine(PlayAppearAnim(false, pvtAbilities[1].transform, Sides.DEFENDER));
		}
		for (int i = 0; i < counters.Length; i++) {
			int num = counters[i];
			textCounters[i].Text = num.ToString();
			// Each counter's icon shows only when its count is positive. The array must not be
			// longer than textCounters or imageAbilityIcons.
			imageAbilityIcons[i].gameObject.SetActiveRecursively(num > 0);
		}
	}

	private IEnumerator PlayAppearAnim(bool appear, Transform tr, Sides side) {
		// The panel is activated first so it is visible while it moves, and it is deactivated at
		// the end only when hiding.
		tr.gameObject.SetActiveRecursively(true);
		float t = 0f;
		bool finished = false;
		float dur = 0.5f;
		Vector3 pos = tr.localPosition;
		float startY = pos.y;
		// Targets local y 31 to appear or 15 to hide: a panel at 15 that appears moves by 16.
		float deltaY = (appear ? 31 : 15) - startY;
		do {
			// Clamping t to the duration makes the last frame land exactly on the target.
			if (t >= dur) {
				t = dur;
				finished = true;
			}
			pos.y = EZAnimation.quinticIn(t, startY, deltaY, dur);
			tr.localPosition = pos;
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		} while (!finished);
		if (!appear) {
			tr.gameObject.SetActiveRecursively(false);
		}
		yield return null;
	}

	public void Start() {
		CombatRules combatRules = (CombatRules)FindObjectOfType(typeof(CombatRules));
		if ((bool) combatRules) {
			// Each child of cheats must carry a CheatButton, which is linked to the scene's
			// CombatRules post and spawner.
			for (int i = 0; i < cheats.transform.GetChildCount(); i++) {
				CheatButton component = cheats.transform.GetChild(i).GetComponent<CheatButton>();
				component.post = combatRules.post;
				component.spawner = combatRules.spawner;
			}
		}
		pvtCardActions.SetActiveRecursively(false);
		buttonNextTurn.SetContentText(Strings.GetString("IDS_TEXTS_COMBAT_END_TURN_BTN"));
		foreach (GameObject gameObject in pvtAbilities) {
			gameObject.SetActiveRecursively(false);
		}
		autoFightButton.SetContentText(Strings.GetString("IDS_TEXTS_AUTORESOLVE_BTN"));
	}

	public void ShowGangsterButtons(bool gangsterSelected, bool ourTurn) {
		// Card actions show only when a gangster is selected on our turn. End turn is enabled only
		// when none is selected on our turn.
		pvtCardActions.SetActiveRecursively(gangsterSelected && ourTurn);
		buttonNextTurn.SetEnable(!gangsterSelected && ourTurn);
	}

	public void UpdateGangsterButtons(Gangster gangster, ActiveAction action, SelectorState selectorType, string blockedButtons) {
		EnableAllActionButtons(false);
		SetGangsterAbility(action, blockedButtons);
		buttonAttack.SetText(Strings.GetString("IDS_TEXTS_COMBAT_ATTACK_BTN"));
		buttonCover.SetText(Strings.GetString("IDS_TEXTS_COMBAT_COVER_BTN"));
		buttonSupport.SetText(Strings.GetString("IDS_TEXTS_COMBAT_SUPPORT_BTN"));
		// Attack needs zero Counters, support needs no supporters, and cover is always allowed.
		bool enable = gangster.Counters == 0;
		bool enable2 = gangster.GetSupportersNumber() == 0;
		bool enable3 = true;
		buttonAttack.SetValue((gangster.Counters == 0) ? string.Empty : Strings.GetStringFormat("IDS_TEXTS_COMBAT_ABILITY_CHARGE_IN", gangster.Counters));
		buttonAttack.SetEnable(enable);
		buttonSupport.SetEnable(enable2);
		buttonCover.SetEnable(enable3);
		buttonInfo.SetEnable(true);
		buttonAttack.SetVisible(!blockedButtons.Contains("ButtonAttack"));
		buttonSupport.SetVisible(!blockedButtons.Contains("ButtonSupport"));
		buttonCover.SetVisible(!blockedButtons.Contains("ButtonCover"));
		buttonInfo.SetVisible(!blockedButtons.Contains("ButtonInfo"));
		// The selector state highlights one button. Existing orders (opponent, support, cover)
		// then add highlights, so several can be current at once.
		switch (selectorType) {
		case SelectorState.ATTACK:
			SetCurrentButtonAttack();
			break;
		case SelectorState.SUPPORT:
			SetCurrentButtonSupport();
			break;
		case SelectorState.ACTION:
			SetCurrentButtonAbility();
			break;
		}
		if (gangster.OpponentId != -1) {
			buttonAttack.SetCurrent(true);
		}
		if (gangster.SupportId != -1) {
			buttonSupport.SetCurrent(true);
		}
		if (gangster.Covered) {
			buttonCover.SetCurrent(true);
		}
	}

	public void SetCurrentButtonAttack() {
		EnableAllActionButtons(false);
		buttonAttack.SetCurrent(true);
	}

	public void SetCurrentButtonSupport() {
		EnableAllActionButtons(false);
		buttonSupport.SetCurrent(true);
	}

	public void SetCurrentButtonAbility() {
		buttonAbility.SetCurrent(true);
	}

	private void SetGangsterAbility(ActiveAction action, string blockedButtons) {
		// With no ability the button is hidden. Otherwise it is enabled and its selection shown
		// only when no cooldown turns remain, with the remaining turns shown as its value.
		if (action == null) {
			buttonAbility.SetVisible(false);
			imageButtonAbilitySelection.gameObject.SetActiveRecursively(false);
		} else {
			buttonAbility.SetVisible(true);
			int leftTurns = action.GetLeftTurns();
			buttonAbility.SetText(Strings.GetString("IDS_TEXTS_COMBAT_ABILITY_BTN"));
			buttonAbility.SetValue((leftTurns == 0) ? string.Empty : Strings.GetStringFormat("IDS_TEXTS_COMBAT_ABILITY_CHARGE_IN", leftTurns));
			buttonAbility.SetEnable(leftTurns == 0);
			buttonAbility.SetVisible(!blockedButtons.Contains("ButtonAbility"));
			imageButtonAbilitySelection.gameObject.SetActiveRecursively(leftTurns <= 0);
		}
	}

	public void EnableAllActionButtons(bool enable) {
		buttonAttack.SetCurrent(enable);
		buttonSupport.SetCurrent(enable);
		buttonInfo.SetCurrent(enable);
		buttonCover.SetCurrent(enable);
		buttonAbility.SetCurrent(enable);
	}

	public void OnShowInfoButtons(bool show) {
	}

	public void HideButtons() {
		if ((bool) menuButton) {
			menuButton.gameObject.SetActiveRecursively(false);
		}
	}

	public void SwitchButtons(bool playMode) {
		if ((bool) menuButton) {
			menuButton.gameObject.SetActiveRecursively(playMode);
		}
	}

	public void OnWaveChanged(int wave, int wavesNumber) {
		// The wave is zero-based: wave 0 of 3 shows "1/3".
		textWaveCount.Text = (wave + 1) + "/" + wavesNumber;
	}

	public void OnDropChanged() {
		int count = GameManager.instance.profile.combatResult.GetDropCharIds().Count;
		string text = string.Format("{0} {1}", 'Ѯ', count);
		// The text is only rewritten when it changes, and the animation plays only for a positive
		// count.
		if (!textCardsDrop.Text.Equals(text)) {
			textCardsDrop.Text = text;
			if (count > 0) {
				textCardsDrop.animation.Play();
			}
		}
	}

	public void MessageToOtherGuis(string message, GangsterGUI sender) {
		for (int i = 0; i < CombatSpawner.gangstersNumber; i++) {
			// Sends the message to every other GUI on the sender's side.
			if (gangsterGuis[sender.sideId][i] && gangsterGuis[sender.sideId][i].gameObject != sender.gameObject) {
				gangsterGuis[sender.sideId][i].SendMessage(message);
			}
		}
	}

	public void SetTitleText(string text) {
		StartCoroutine(WaitFrameAndSetTitleText(text));
	}

	private IEnumerator WaitFrameAndSetTitleText(string text) {
		// Waits two frames, then restarts the title animation and sets both the text and its
		// shadow.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		textTitle.transform.animation.Stop();
		textTitle.transform.animation.Play();
		textTitle.Text = text;
		textTitleShadow.Text = text;
	}

	private void OnAbility() {
		if (actionAblity != null) {
			actionAblity();
		}
	}

	public void ShowAutoFightButton(bool show) {
		autoFightButton.gameObject.SetActiveRecursively(show);
		// Showing auto-fight puts the end-turn button at its initial position. Hiding it moves the
		// button to placement 0.
		if (show) {
			buttonNextTurn.GetComponent<MultiPlacer>().SetInitPosition();
		} else {
			buttonNextTurn.GetComponent<MultiPlacer>().SetPosition(0);
		}
	}
}
