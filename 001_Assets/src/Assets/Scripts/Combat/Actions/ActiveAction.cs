/*
 * Gives a FunctionAction a turn-based cooldown. turnsTillActive drops by one in each
 * OnRestoreAfterTurn, and the ability is ready when it reaches zero. Apply and ResetCooldown set
 * it back to cooldownTurns. Each change sends OnActionChangedVisual or OnApplyVisual through the
 * actions manager.
 */
using UnityEngine;

public class ActiveAction : FunctionAction, IFillableFromTable {
	public int turnsTillActive;
	public int cooldownTurns = 2;
	public string buffType = "attack";

	/// <summary>
	/// Returns the fraction of the cooldown already served: with cooldownTurns 4 and 1 turn left it
	/// returns 0.75. A zero cooldown returns 1 so it never divides by zero.
	/// </summary>
	public float GetAvailablePart() {
		return (cooldownTurns != 0) ? (1f - (float)turnsTillActive / (float)cooldownTurns) : 1f;
	}

	public int GetLeftTurns() {
		return turnsTillActive;
	}

	public override void Start() {
		// Resetting before base.Start means every ability begins the combat uncharged.
		ResetCooldown();
		base.Start();
		actionsManager.MessageToSelfButton("OnActionChangedVisual", this, this);
	}

	public void Charge() {
		turnsTillActive = 0;
		actionsManager.MessageToSelfButton("OnActionChangedVisual", this, this);
	}

	public override void OnRestoreAfterTurn() {
		base.OnRestoreAfterTurn();
		if (turnsTillActive > 0) {
			turnsTillActive--;
			actionsManager.MessageToSelfButton("OnActionChangedVisual", this, this);
		} else {
			actionsManager.MessageToSelfButton("OnActionChangedVisual", this, this);
		}
	}

	public override void OnPrepareTurn() {
		base.OnPrepareTurn();
		OnCheckAbilityReady();
	}

	public void OnCheckAbilityReady() {
		if (turnsTillActive == 0) {
			target.g1.post.MessageToSelfVisual("OnCheckAbilityReady", target.g1);
		}
	}

	public override void Apply() {
		turnsTillActive = cooldownTurns;
		actionsManager.MessageToSelfButton("OnApplyVisual", this, this);
		target.g1.post.MessageToSelfVisual("OnCheckAbilityUncharged", target.g1);
		base.Apply();
	}

	public void ResetCooldown() {
		turnsTillActive = cooldownTurns;
		target.g1.post.MessageToSelfVisual("OnCheckAbilityUncharged", target.g1);
	}

	public void OnResetAbilityCounter() {
		ResetCooldown();
	}

	/// <summary>
	/// Shortens the cooldown but never below 1. A counter that now exceeds it restarts at the new
	/// cooldown: cooldown 3 reduced by 2 becomes 1, and 3 turns left reset to 1.
	/// </summary>
	public void OnReduceAbilityCounter(int value) {
		cooldownTurns -= value;
		if (cooldownTurns < 1) {
			cooldownTurns = 1;
		}
		if (turnsTillActive > cooldownTurns) {
			ResetCooldown();
		}
	}
}
