/*
 * Owns the FunctionAction instances for the combat's gangsters in _actions and routes string
 * messages to them with SendMessage, filtering by side, scene id or passivity. OnAwake loads the
 * Abilities.xls table, so it must run before CreateActionsForGangster instantiates and fills
 * actions from it. GetCounters and FindReadyActiveAction read cooldown and effect state.
 * InvokePassives and InvokePassiveOnGangsterDeath handle two passives that share a function. The
 * destroy methods clear each effect before removing its object, so its Finish handler still runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActionsManager : MonoBehaviour {
	public FunctionAction passiveActionPrefab;
	public FunctionAction activeActionPrefab;
	public ActionsFunctions functions;
	private List<FunctionAction> _actions = new List<FunctionAction>();
	private FunctionAction _strongerPassive;
	private FunctionAction _weakerPassive;
	/// <summary>
	/// Reused buffer: GetCounters returns the same array every time and overwrites it on the next
	/// call.
	/// </summary>
	private int[] _counters = new int[4];
	private Table _table;

	public void OnAwake(CombatGUI combatGui, CombatPost post) {
		Bot.SimpleReaction("SetAutoaccelerateOurs", this);
		functions = GetComponent<ActionsFunctions>();
		functions.post = post;
		_table = GameManager.instance.config.FindTable("Abilities.xls", 0);
	}

	public void MessageToSelfButton(string message, FunctionAction action, object obj) {
	}

	public void MessageToSelfButton(string message, FunctionAction action) {
	}

	public void MessageToAction(string message, int side, int id) {
		for (int i = 0; i < _actions.Count; i++) {
			// Reaches every action owned by the gangster at this side and scene id.
			if (_actions[i].target.g1 && _actions[i].target.g1.SceneSide == side && _actions[i].target.g1.SceneId == id) {
				_actions[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void MessageToOtherActions(string message, FunctionAction action) {
		for (int i = 0; i < _actions.Count; i++) {
			// Reaches active actions owned by other gangsters on the sender's side.
			if (_actions[i] && _actions[i].target.g1 && action.target.g1 && !_actions[i].IsPassive() && _actions[i].target.g1.SceneSide == action.target.g1.SceneSide && _actions[i].target.g1.SceneId != action.target.g1.SceneId) {
				_actions[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void MessageToActions(string message, bool active) {
		for (int i = 0; i < _actions.Count; i++) {
			// Passing true selects active actions, false selects passives.
			if (_actions[i] && _actions[i].IsPassive() != active) {
				_actions[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void MessageToActions(string message) {
		for (int i = 0; i < _actions.Count; i++) {
			if (_actions[i]) {
				_actions[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void MessageToActions(string message, int side) {
		for (int i = 0; i < _actions.Count; i++) {
			if (_actions[i] && _actions[i].target.g1.SceneSide == side) {
				_actions[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public string GetActionWeapon(string actionId) {
		// An empty id returns an empty string without touching the table.
		if (actionId == string.Empty) {
			return string.Empty;
		}
		Table passiveTable = GameManager.instance.config.FindTable("Abilities.xls", 0);
		Table passiveRow = passiveTable.FindRow(actionId);
		return passiveRow.GetValue("Weapon");
	}

	/// <summary>
	/// An active ability is created for either side, and a card's cooldown overrides the table
	/// value. A passive is created only on our side, for scene id 0, or for id 4 when the combat
	/// partner is a friend.
	/// </summary>
	public void CreateActionsForGangster(CardGangster card, CombatRatio ratio, Gangster g) {
		if (g.activeAbilityName != string.Empty) {
			ActiveAction value = (ActiveAction)Instantiate(activeActionPrefab);
			_table.FillObject(value, g.activeAbilityName);
			value.transform.parent = transform;
			// The name must equal the ability id, because IsPassive and FindActionByName compare
			// names.
			value.name = g.activeAbilityName;
			value.actionsManager = this;
			value.target.g1 = g;
			if (card != null) {
				value.cooldownTurns = card.abilityCooldown;
			}
			// Enemy attack buffs scale their first parameter: 10 with abilityParam 1.5 becomes 15.
			if (value.buffType == "attack" && value.values.Length > 0 && g.SceneSide == CombatSpawner.enemySide && ratio != null) {
				value.values[0] *= ratio.abilityParam;
			}
			_actions.Add(value);
		}
		if (g.passiveAbilityName != string.Empty && g.SceneSide == CombatSpawner.ourSide) {
			if ((g.SceneId == 4 && GameManager.instance.profile.combatResult.Partner != null && GameManager.instance.profile.combatResult.Partner.GetRelation() == Relation.FRIEND) || g.SceneId == 0) {
				FunctionAction value2 = Instantiate(passiveActionPrefab) as FunctionAction;
				_table.FillObject(value2, g.passiveAbilityName);
				value2.transform.parent = transform;
				value2.name = g.passiveAbilityName;
				value2.actionsManager = this;
				value2.target.g1 = g;
				_actions.Add(value2);
			}
		}
	}

	public int GetTurnsTillFinish(int side, string buffType) {
		for (int i = 0; i < _actions.Count; i++) {
			// Returns the first running active action of that side and buff type. Non-passive
			// entries are cast to ActiveAction, so every active entry must be one.
			if (!_actions[i].IsPassive() && _actions[i].target.g1.SceneSide == side && ((ActiveAction)_actions[i]).buffType == buffType && _actions[i].TurnsTillFinish() > 0) {
				return _actions[i].TurnsTillFinish();
			}
		}
		return 0;
	}

	public int[] GetCounters() {
		// The order is our attack, our defence, enemy attack, enemy defence, which is the layout
		// CombatBar.SetAbilityCounters reads.
		_counters[0] = GetTurnsTillFinish(CombatSpawner.ourSide, "attack");
		_counters[1] = GetTurnsTillFinish(CombatSpawner.ourSide, "defence");
		_counters[2] = GetTurnsTillFinish(CombatSpawner.enemySide, "attack");
		_counters[3] = GetTurnsTillFinish(CombatSpawner.enemySide, "defence");
		return _counters;
	}

	public void InvokePassives(bool fromSave) {
		// Outside a save restore, passives whose function is ChangeCooldown are skipped.
		string[] array = (!fromSave) ? new string[1] { "ChangeCooldown" } : new string[0];
		_weakerPassive = null;
		_strongerPassive = null;
		List<FunctionAction> passives = _actions.FindAll((FunctionAction x) => {
			return x.IsPassive();
		});
		// When the first two passives share a function (and colour, if checkColor is set), the one
		// with the lower table row is weaker and held back for InvokePassiveOnGangsterDeath.
		if (passives.Count > 1 && passives[0].function == passives[1].function && (!passives[0].checkColor || passives[0].target.g1.color.id == passives [1].target.g1.color.id)) {
			_weakerPassive = ((_table.GetRowIndex(passives[0].name) < _table.GetRowIndex(passives[1].name)) ? passives[0] : passives[1]);
			_strongerPassive = ((_table.GetRowIndex(passives[0].name) < _table.GetRowIndex(passives[1].name)) ? passives[1] : passives[0]);
			passives.Remove(_weakerPassive);
		}
		List<string> writeList = array.ToList();
		for (int i = 0; i < passives.Count; i++) {
			// Applies a passive only if it has not started yet or targets all enemies.
			if (passives[i].subeffectCounter == 0 || passives[i].target.ToAllEnemies()) {
				if (writeList.FindIndex((string x) => {
					return x == passives[i].function;
				}) == -1) {
					passives[i].Apply();
				}
			}
		}
	}

	public void InvokePassiveOnGangsterDeath(int side, int id) {
		// When the stronger passive's owner dies while the weaker one's owner lives, the weaker
		// passive is applied. Both references are cleared so this happens only once.
		if (_strongerPassive && _strongerPassive.target.g1.SceneSide == side && _strongerPassive.target.g1.SceneId == id && _weakerPassive && _weakerPassive.target.g1 && _weakerPassive.target.g1.Health > 0) {
			_strongerPassive = null;
			_weakerPassive.Apply();
			_weakerPassive = null;
		}
	}

	public void DestroyActionsForGangster(Gangster g) {
		if (!g) {
			return;
		}
		FunctionAction functionAction = FindActiveGangsterAction(g);
		if ((bool)functionAction) {
			functionAction.ClearEffect();
			_actions.Remove(functionAction);
			Destroy(functionAction.gameObject);
		}
		functionAction = FindPassiveGangsterAction(g);
		if ((bool)functionAction) {
			functionAction.ClearEffect();
			_actions.Remove(functionAction);
			Destroy(functionAction.gameObject);
		}
	}

	public void DestroyAllAbilitiesAndEffects() {
		while (_actions.Count > 0) {
			FunctionAction functionAction = _actions[0];
			functionAction.ClearEffect();
			_actions.Remove(functionAction);
			Destroy(functionAction.gameObject);
		}
	}

	public ActiveAction FindReadyActiveAction(int side) {
		for (int i = 0; i < _actions.Count; i++) {
			// Returns the first action on the side with no cooldown left whose buff type is not
			// already running on that side. An empty buff type is always allowed.
			if (_actions[i].target.g1.SceneSide == side && !_actions[i].IsPassive() && ((ActiveAction)_actions[i]).GetLeftTurns() == 0 && (((ActiveAction)_actions[i]).buffType == string.Empty || GetTurnsTillFinish(side, ((ActiveAction)_actions[i]).buffType) == 0)) {
				return (ActiveAction)_actions[i];
			}
		}
		return null;
	}

	public ActiveAction FindActiveGangsterAction(Gangster g) {
		for (int i = 0; i < _actions.Count; i++) {
			if (_actions[i].target.g1 == g && !_actions[i].IsPassive()) {
				return (ActiveAction)_actions[i];
			}
		}
		return null;
	}

	public void ChargeAll() {
		for (int i = 0; i < _actions.Count; i++) {
			if (!_actions[i].IsPassive()) {
				((ActiveAction)_actions[i]).Charge();
			}
		}
	}

	public FunctionAction FindPassiveGangsterAction(Gangster g) {
		for (int i = 0; i < _actions.Count; i++) {
			if (_actions[i].target.g1 == g && _actions[i].IsPassive()) {
				return _actions[i];
			}
		}
		return null;
	}

	public FunctionAction FindActionByName(string id) {
		for (int i = 0; i < _actions.Count; i++) {
			if (_actions[i].name == id) {
				return _actions[i];
			}
		}
		return null;
	}

	public List<FunctionAction> FindGangsterEffects(Gangster g) {
		List<FunctionAction> list = new List<FunctionAction>();
		for (int i = 0; i < _actions.Count; i++) {
			// Collects running actions that target the gangster's whole side or the gangster
			// itself as g2.
			if (_actions[i].target.side == g.SceneSide || _actions[i].target.g2 == g) {
				if (_actions[i].IsApplying()) {
					list.Add(_actions[i]);
				}
			}
		}
		return list;
	}
}
