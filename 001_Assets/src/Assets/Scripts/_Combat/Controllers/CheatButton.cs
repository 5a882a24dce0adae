/*
 * A debug button whose action is chosen by text in its own label. Each check below is a separate
 * if, so one press runs every action whose key text the label contains. Toggle actions keep their
 * state in the button colour, white for off and yellow for on. Actions reach the fight through
 * CombatPost messages and objects found in the scene.
 */
using UnityEngine;

public class CheatButton : MonoBehaviour {
	public CombatPost post;
	public CombatSpawner spawner;
	private UIButton _picture;
	private SpriteText _text;
	/// <summary>
	/// Scene object switched off by the FXs, background or shadows toggle, kept so that the next
	/// press can switch it back on.
	/// </summary>
	private GameObject _gameObject;
	/// <summary>
	/// Position in the Speed cycle. It advances after each press and wraps to 0.
	/// </summary>
	private int _scaleID;

	void Awake() {
		_text = (transform.FindChild("Text").gameObject.GetComponent("SpriteText")) as SpriteText;
		
		_picture = GetComponent<UIButton>();
		// The button starts inactive together with its children.
		gameObject.SetActiveRecursively(false);
		
		SetInputDelegate(new EZInputDelegate(OnButtonInput));
	}
	
	public void OnEnable() {
	}
	
	public void SetInputDelegate(EZInputDelegate del)  {
		UIButton button = (GetComponent("UIButton")) as UIButton;		
		button.SetInputDelegate(del);
	}
	
	public virtual void OnButtonInput(ref POINTER_INFO ptr)  {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) {
			// "Protect us" targets our side and any other matching label targets the enemy. The
			// value 1 turns the shield on and 0 turns it off.
			if (_text.Text.Contains("Protect us") || _text.Text.Contains("Protect'em")) {
				if (_picture.color == Color.white) {
					post.MessageToGangsters("OnSetShield", _text.Text.Contains("Protect us") ? CombatSpawner.ourSide : CombatSpawner.enemySide, 1);
					_picture.SetColor(Color.yellow);
				}
				else {
					post.MessageToGangsters("OnSetShield", _text.Text.Contains("Protect us") ? CombatSpawner.ourSide : CombatSpawner.enemySide, 0);
					_picture.SetColor(Color.white);
				}
			}
			
			if (_text.Text.Contains("Kick us") || _text.Text.Contains("Kick'em")) {
				int side = _text.Text.Contains("Kick us") ? CombatSpawner.ourSide : CombatSpawner.enemySide;
				post.MessageToGangsters("OnTakeDamage", side, CombatSpawner.maxValue);
			}
			
			// Opens the list for one side and also drops that side's shield. It resets the
			// matching shield button to white (CheatButton1 for our side, CheatButton2 otherwise)
			// so its colour stays in step.
			if (_text.Text.Contains("Anims")) {
				CombatGUI gui = (CombatGUI)FindObjectOfType(typeof(CombatGUI));
				gui.ShowGangstersList(_text.Text.Contains("Our") ? CombatSpawner.ourSide : CombatSpawner.enemySide, true);
				post.MessageToGangsters("OnSetShield", _text.Text.Contains("Our") ? CombatSpawner.ourSide : CombatSpawner.enemySide, 0);
				transform.parent.FindChild(_text.Text.Contains("Our") ? "CheatButton1" : "CheatButton2").GetComponent<UIButton>().SetColor(Color.white);
			}
			
			if (_text.Text.Contains("Multi")) {
				Combat combat = (Combat)FindObjectOfType(typeof(Combat));
				
				if (_picture.color == Color.white) {
					combat.multiplayer = true;
					_picture.SetColor(Color.yellow);
				}
				else {
					combat.multiplayer = false;
					_picture.SetColor(Color.white);
				}
			}

			if (_text.Text.Contains("FXs")) {
				if (_picture.color == Color.white) {
					// Effects on gangsters and on their weapons are switched for both sides
					// through messages.
					_gameObject = GameObject.Find("Decorations/FXs");
					if (_gameObject) _gameObject.SetActiveRecursively(false);
					post.MessageToSetVisualParams("showEffects", CombatSpawner.ourSide, false);
					post.MessageToSetVisualParams("showEffects", CombatSpawner.enemySide, false);
					post.MessageToSetWeaponVisualParams("showEffects", CombatSpawner.ourSide, false);
					post.MessageToSetWeaponVisualParams("showEffects", CombatSpawner.enemySide, false);
					_picture.SetColor(Color.yellow);
				}
				else {
					if (_gameObject) _gameObject.SetActiveRecursively(true);
					post.MessageToSetVisualParams("showEffects", CombatSpawner.ourSide, true);
					post.MessageToSetVisualParams("showEffects", CombatSpawner.enemySide, true);
					post.MessageToSetWeaponVisualParams("showEffects", CombatSpawner.ourSide, true);
					post.MessageToSetWeaponVisualParams("showEffects", CombatSpawner.enemySide, true);
					_picture.SetColor(Color.white);
				}
			}

			if (_text.Text.Contains("no background")) {
				if (_picture.color == Color.white) {
					_gameObject = GameObject.Find("Decorations/Geometry");
					_gameObject.SetActiveRecursively(false);
					_picture.SetColor(Color.yellow);
				}
				else if (_gameObject) {
					_gameObject.SetActiveRecursively(true);
					_picture.SetColor(Color.white);
				}
			}
			
			if (_text.Text.Contains("no shadows")) {
				if (_picture.color == Color.white) {
					_gameObject = GameObject.Find("CombatCommon/ShadowCastCamera");
					_gameObject.SetActiveRecursively(false);
					_picture.SetColor(Color.yellow);
				}
				else if (_gameObject) {
					_gameObject.SetActiveRecursively(true);
					_picture.SetColor(Color.white);
				}
			}

			if (_text.Text.Contains("Charge")) {
				ActionsManager actionsManager = (ActionsManager)FindObjectOfType(typeof(ActionsManager));
				actionsManager.ChargeAll();
				// Our side's actions recheck readiness so the new charge takes effect.
				post.MessageToActions("OnCheckAbilityReady", CombatSpawner.ourSide, true, actionsManager, null);
			}
			
			// Clears all abilities and gives the ultimate heal only to the first existing gangster
			// on each side. It then raises the enemy AI's ability budget to the maximum and
			// shields both sides.
			if (_text.Text.Contains("Healers")) {
				CombatRules rules = (CombatRules)FindObjectOfType(typeof(CombatRules));
				
				rules.actionsManager.DestroyAllAbilitiesAndEffects();
				
				for (int i = 0; i < CombatSpawner.gangstersNumber; i++) {
					Gangster gangster = rules.finder.GetGangster(CombatSpawner.ourSide, i);
					if (gangster) {
						gangster.activeAbilityName = "AbilityUltimateHeal";
						rules.actionsManager.CreateActionsForGangster(null, null, gangster);
						break;
					}
				}
				
				for (int i = 0; i < CombatSpawner.gangstersNumber; i++) {
					Gangster gangster = rules.finder.GetGangster(CombatSpawner.enemySide, i);
					if (gangster) {
						gangster.activeAbilityName = "AbilityUltimateHeal";
						rules.actionsManager.CreateActionsForGangster(null, null, gangster);
						break;
					}
				}
				
				rules.enemyAI.MaximizeAbilityCounts();
				post.MessageToGangsters("OnSetShield", CombatSpawner.ourSide, 1);
				post.MessageToGangsters("OnSetShield", CombatSpawner.enemySide, 1);
			}
			
			if (_text.Text.Contains("Bot")) {				
				TimeBooster booster = (TimeBooster)FindObjectOfType(typeof(TimeBooster));
				booster.SetTimeScale(1f);
				
				// Restores normal time and hides the whole cheat panel, not just this button.
				transform.parent.gameObject.SetActiveRecursively(false);
			}
						
			if (_text.Text.Contains("Clear abils")) {
				ActionsManager actionManager = (ActionsManager)FindObjectOfType(typeof(ActionsManager));
				actionManager.DestroyAllAbilitiesAndEffects();
				CombatGUI cGUI = (CombatGUI)FindObjectOfType(typeof(CombatGUI));
				// Refreshes the counters, the uncharged visuals and our side's readiness after the
				// wipe.
				cGUI.UpdateAbilityCointers(actionManager.GetCounters());
				post.MessageToVisuals("OnCheckAbilityUncharged", null);
				post.MessageToActions("OnCheckAbilityReady", CombatSpawner.ourSide, true, actionManager, null);				
			}
			
			if (_text.Text.Contains("Test abil")) {
				CombatGUI gui = (CombatGUI)FindObjectOfType(typeof(CombatGUI));
				gui.ShowGangstersList(_text.Text.Contains("Our") ? CombatSpawner.ourSide : CombatSpawner.enemySide, false);
			}
			
			if (_text.Text.Contains("Speed")) {
				// Cycles 2, 3, 4, 1: the first press sets speed 2 and the label "Speed2", and the
				// fourth sets 1 and wraps the index to 0. The new label still contains "Speed", so
				// the button keeps working.
				float[] scales = new float[] {2f, 3f, 4f, 1f};
				AnimationModelController.speed = scales[_scaleID];
				post.MessageToVisuals("OnChangeAnimationSpeed", null);
				_text.Text = "Speed" + scales[_scaleID];
				_scaleID++;
				if (_scaleID == scales.Length) _scaleID = 0;
			}
		}
	}
}
