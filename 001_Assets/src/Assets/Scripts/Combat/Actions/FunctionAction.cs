/*
 * Runs one table-configured ability by naming a method that SendMessage calls on the manager's
 * ActionsFunctions component, passing the action itself. Apply resets subeffectCounter, then
 * either calls ApplyFunction at once or, for shot-triggered effects, hands itself to the weapon
 * visual. OnPrepareTurn then calls ApplyFunction again each time a sub-effect finishes. This
 * repeats until the counter reaches subeffects, and then ClearEffect sends the function name plus
 * "Finish". IsPassive compares the object's name with the owner's passiveAbilityName, so the name
 * has to be set after instantiation.
 */
using System;
using System.Linq;
using UnityEngine;

public class FunctionAction : MonoBehaviour, IFillableFromTable {
	public string visibleName = "Sit";
	public string description;
	public string icon = "none";
	public string function = "Sit";
	public float[] values;
	public ActionMessageParams messageParams = new ActionMessageParams();
	public ActionEffect effect = new ActionEffect();
	public int subeffects = 1;
	public int subeffectCounter;
	public ActionTarget target = new ActionTarget();
	public bool checkColor;
	public ActionsManager actionsManager;

	/// <summary>
	/// Target and effect are both filled from this row through its UID. Only an ActiveAction also
	/// reads Cooldown and Buff Type.
	/// </summary>
	bool IFillableFromTable.FillFromTable(Table table) {
		visibleName = table.GetValue("Name(locale)");
		icon = table.GetValue("Icon");
		table.FillObject(target, table.GetValue("UID"));
		description = table.GetValue("Description(locale_uid)");
		checkColor = table.GetBoolValue("CheckColorPassive");
		if (this is ActiveAction) {
			((ActiveAction)this).cooldownTurns = table.GetIntValue("Cooldown");
			((ActiveAction)this).buffType = table.GetValue("Buff Type");
		}
		function = table.GetValue("Action");
		values = table.GetFloatArrayValue("Params");
		subeffects = table.GetIntValue("Effects");
		table.FillObject(effect, table.GetValue("UID"));
		return true;
	}

	public bool IsPassive() {
		return target.g1.passiveAbilityName == name;
	}

	public bool IsApplying() {
		// Counts as running while the effect has turns left, and a passive counts as running at
		// all times.
		return effect.turnsTillFinish > 0 || IsPassive();
	}

	public virtual void Start() {
	}

	public virtual void Update() {
	}

	public virtual void OnPrepareTurn() {
		if (effect.IsSubEffectFinished()) {
			ApplyFunction();
		}
	}

	/// <summary>
	/// Re-runs the function to rebuild its state after loading, and restores the saved counter so
	/// the rebuild does not use up a sub-effect.
	/// </summary>
	public virtual void OnRestoreFromSave() {
		if (!effect.FunctionIsCalledByShot() && IsApplying()) {
			int num = subeffectCounter;
			ApplyFunction();
			subeffectCounter = num;
		}
	}

	public virtual void OnRestoreAfterTurn() {
	}

	/// <summary>
	/// Adds the turns left in the current sub-effect to the full length of each sub-effect not yet
	/// started: 2 left, turns 3, subeffects 3 and counter 1 give 2 + 3*2 = 8.
	/// </summary>
	public int TurnsTillFinish() {
		return (effect.turnsTillFinish > 0) ? (effect.turnsTillFinish + effect.turns * Math.Max(0, subeffects - subeffectCounter)) : 0;
	}

	public void ApplyFunction() {
		// Once every sub-effect has run, a shot-triggered effect fires one last time before being
		// cleared.
		if (subeffectCounter >= subeffects && subeffects > 0) {
			if (effect.FunctionIsCalledByShot()) {
				actionsManager.functions.SendMessage(function, this);
				effect.ShowVisuals(target, subeffectCounter);
			}
			ClearEffect();
			return;
		} else {
			actionsManager.functions.SendMessage(function, this);
			effect.ShowVisuals(target, subeffectCounter);
			// With in-a-row targets the counter only advances on the last target, which also
			// switches the target to all. Earlier targets return here.
			if (target.HasTargetsInARow()) {
				target.currentIdInARow = -1;
				if (target.isLastInARow) {
					target.ChangeToAll();
				} else {
					return;
				}
			}
			subeffectCounter++;
			// Zero sub-effects means one immediate run with no lasting effect.
			if (subeffects == 0) {
				effect.Clear();
			}
		}
		if (effect.FunctionIsCalledByShot()) {
			target.g1.post.MessageToWeaponVisual("ClearExplosionAction", target.g1.SceneSide, target.g1.SceneId, null);
		}
	}

	public void ClearEnemyEffect() {
		if (target.HasEnemyTarget()) {
			ClearEffect();
		}
	}

	public void ClearEffect() {
		// Setting the counter to subeffects makes any later ApplyFunction call take the finished
		// branch.
		if (function != string.Empty && IsApplying()) {
			actionsManager.functions.SendMessage(function + "Finish", this, SendMessageOptions.DontRequireReceiver);
			subeffectCounter = subeffects;
			effect.Clear();
		}
	}

	public void Apply(Gangster victeam) {
		// Sets the victim before the general Apply resolves side and target.
		target.g2 = victeam;
		Apply();
	}

	public virtual void Apply() {
		target.DetermineSideAndG2();
		subeffectCounter = 0;
		if (effect.FunctionIsCalledByShot()) {
			target.g1.post.MessageToWeaponVisual("OnSetExplosionAction", target.g1.SceneSide, target.g1.SceneId, this);
		} else {
			ApplyFunction();
		}
		effect.StartNextSubEffect();
		effect.PlayReflexes(target);
	}
}
