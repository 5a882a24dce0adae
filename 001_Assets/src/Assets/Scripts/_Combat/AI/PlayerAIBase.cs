/*
 * Runs one side's computer-controlled combat turn by issuing the same selector commands a player
 * would. MakeOrders is the turn coroutine: it waits for pending actors, uncovers every fighter,
 * spends ability charges, attacks with ready fighters, sends support according to the current
 * tactic, covers or attacks with the rest, and then passes the turn. Each order selects an actor
 * on the shared Selector, presses an action and then clears the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAIBase : MonoBehaviour {
	public float[] abilityCounts;

	/// <summary>
	/// STYLES_NUMBER is the count FindTactic rolls over, so only the five styles before it can be
	/// picked at random. SELFISH_STYLE and LAZY_STYLE come only from MakeSelfish, MakeLazy or
	/// SetTactic.
	/// </summary>
	enum Tactics {ATTACK_STYLE, DEFENCE_STYLE, BALANCED_STYLE, ONE_SHOT_STYLE, REVENGE_STYLE, STYLES_NUMBER, SELFISH_STYLE, LAZY_STYLE}

	private int _side;
	private Tactics _style = Tactics.ONE_SHOT_STYLE;
	private Gangster[] _agressors = new Gangster[0];
	private float _dontSeeCoverersChance = 40;
	/// <summary>
	/// Ability activations left for the current turn. It is a float compared with zero, so a budget
	/// of 2.5 allows three activations (2.5, 1.5, 0.5).
	/// </summary>
	private float _abilityCount;
	private CombatFinder _finder;
	private ActionsManager _actionsManager;
	private Selector _selector;
	private bool _daltonian;

	public void OnAwake(CombatFinder finder, Selector selector, ActionsManager actionsManager, int side) {
		abilityCounts = new float[] {CombatSpawner.maxValue};
		_finder = finder;
		_actionsManager = actionsManager;
		_selector = selector;
		_side = side;
	}

	void Update() {}

	public void DetectAgressors() {
		_agressors = _finder.FindAll(1 - _side, "OnLooksAttackers").ToArray();
	}

	public void MakeSelfish() {
		_style = Tactics.SELFISH_STYLE;
	}

	public void MakeLazy() {
		_style = Tactics.LAZY_STYLE;
	}

	public void MakeDaltonian() {
		_daltonian = true;
	}

	public void FindTactic(int wave) {
		// Waves past the end of the array use its last entry, so with the one-entry array from
		// OnAwake, wave 3 reads index 0. The integer Random.Range excludes its upper bound and
		// rolls 0 to 4. A selfish or lazy style is kept once set.
		_abilityCount = abilityCounts[wave < abilityCounts.Length ? wave : abilityCounts.Length - 1];
		if (_style != Tactics.LAZY_STYLE && _style != Tactics.SELFISH_STYLE) _style = (Tactics)Random.Range(0, (int)Tactics.STYLES_NUMBER);
	}

	public void SetTactic(string tactic) {
		_abilityCount = CombatSpawner.maxValue;
		// Null or empty text keeps the current style. Any other text must match an enum name
		// exactly, or Enum.Parse throws.
		if (tactic != null && tactic != string.Empty) _style = (Tactics)System.Enum.Parse(typeof(Tactics), tactic);
	}

	public void CancelOrders() {
		_selector.Target = null;
		_selector.CancelAllGangstersOrders();
	}

	public void MaximizeAbilityCounts() {
		for (int i = 0; i < abilityCounts.Length; i++) abilityCounts[i] = CombatSpawner.maxValue;
		_abilityCount = CombatSpawner.maxValue;
	}

	public string GetTactic() {
		return _style.ToString();
	}

	/// <summary>
	/// The coroutine does nothing when it is the other side's turn or the combat is ending. Each
	/// wait on WaitsActors lets the previous orders finish before new ones are given. NextTurn runs
	/// only if the combat is not ending after the last step.
	/// </summary>
	public IEnumerator MakeOrders(Combat combat) {
        
		while (combat.WaitsRunners() || combat.WaitsActors()) yield return null;
		
		if (combat.side != _side || combat.WillBeFinished()) yield break;

		Standup();

		while (combat.WaitsActors()) yield return null;

		ActivateAbilities(combat);

		while (combat.WaitsActors()) yield return null;
		
			yield return new WaitForEndOfFrame();
		
		while (combat.WaitsActors()) yield return null;

		if (combat.WillBeFinished()) yield break;

		AttackIfReady(_style == Tactics.REVENGE_STYLE);

		while (combat.WaitsActors()) yield return null;

		if (_style != Tactics.SELFISH_STYLE && _style != Tactics.LAZY_STYLE) {
			if (_style == Tactics.ONE_SHOT_STYLE || _style == Tactics.REVENGE_STYLE) {
				SupportHero(combat.GetFightersNumber(_side));
			}
			else {
				// Random.Range(0, 2) returns 0 or 1, so BALANCED_STYLE backs the strongest ally on
				// about half its turns and covers the weakest on the rest.
				bool strongestStyle = (_style == Tactics.ATTACK_STYLE || (_style == Tactics.BALANCED_STYLE && Random.Range(0, 2) == 0));
				yield return StartCoroutine(SupportWeakestAndStrongest(strongestStyle, combat.GetFightersNumber(_side)));
			}

			while (combat.WaitsActors()) yield return null;
		}

		NormalWayBehaviour(_style == Tactics.REVENGE_STYLE, _style != Tactics.LAZY_STYLE);

        if (combat.WillBeFinished()) yield break;
        
		combat.NextTurn();
	}

	void SupportHero(int fightersNum) {
		Gangster[] roles = new Gangster[2];
		findRoles(roles, "highestDamageWithCounterLess", fightersNum, null);
		if (roles[0]) {
			List<Gangster> idlers = _finder.FindAll(_side, "OnLooksIdlers");
	
			foreach (Gangster idler in idlers)
				if (idler != roles[0]) Support(idler, roles[0]);
		}
	}

	/// <summary>
	/// Pairs supporters[i] with supportTargets[i], falling back to the first target when the i-th
	/// is missing or is the supporter itself. For example, with supporters A, B and targets C, B,
	/// both A and B support C. In the defensive case the target is covered first, and the coroutine
	/// waits until it is free before sending support.
	/// </summary>
	IEnumerator SupportWeakestAndStrongest(bool strongest, int fightersNum) {
		Gangster[] supportTargets = new Gangster[2];
		Gangster[] supporters = new Gangster[2];
		
		findRoles(supporters, "lowestDamage", fightersNum, _finder.FindAll(_side, "OnLooksReady"));
		
		if (strongest) {
			findRoles(supportTargets, "highestDamage", fightersNum, null);
		}
		else {
			findRoles(supportTargets, "lowestHP", fightersNum, _finder.FindAll(_side, "OnLooksReady"));
		}
		
		for (int i = 0; i < 2; i++) {
			Gangster supportTarget = supportTargets[i] && supportTargets[i] != supporters[i] ? supportTargets[i] : supportTargets[0];
			
			if (supporters[i] && supportTarget && supportTarget != supporters[i]) {
				if (!strongest && !supportTarget.Covered) {
					Cover(supportTarget, true);
					while (!supportTarget.IsFree()) yield return null;
				}
				
				Support(supporters[i], supportTarget);
			}
		}
	}
	
	/// <summary>
	/// Any failed selection or target lookup returns at once and leaves the rest of the budget
	/// unspent this turn. Opponent abilities aim at the lowest-HP enemy, ally abilities at the
	/// highest-damage ally, and dead-ally abilities at a random id from FindDeadIds.
	/// </summary>
	void ActivateAbilities(Combat combat) {
		while (_abilityCount > 0) {
			ActiveAction action = _actionsManager.FindReadyActiveAction(_side);
			
			if (!action) break;
			
			Gangster g = action.target.g1;
			_selector.OnSelectTarget(g);
			
			if (_selector.Target == null) return;

			if (action.target.ToOpponent()) {
				action.target.g2 = _finder.GetGangster(1 - g.SceneSide, _finder.FindTarget(g, 1 - g.SceneSide, "lowestHP"));
				if (action.target.g2 == null) return;
			}
						
			if (action.target.ToAlly()) {
				action.target.g2 = _finder.GetGangster(g.SceneSide, _finder.FindTarget(g, g.SceneSide, "highestDamage"));
				if (action.target.g2 == null) return;
			}
						
			if (action.target.ToDeadAlly()) {
				List<int> deadIds = _finder.FindDeadIds(combat);
				if (deadIds.Count == 0) return;
				
				action.target.deadSceneId = deadIds[Random.Range(0, deadIds.Count)];
			}
						
			_abilityCount--;
			_selector.ApplyAbility(false);
		}
	}
	
	void Standup() {
		List<Gangster> gangsters = _finder.FindAll(_side, "OnLooksAll");

		foreach (Gangster gangster in gangsters)
			Cover(gangster, false);
	}
	
	void AttackIfReady(bool findAttackGangsterinAggressors) {
		List<Gangster> gangsters = _finder.FindAll(_side, "OnLooksAll");
		
		foreach (Gangster gangster in gangsters) {
			if (gangster.Counters <= 0) Attack(gangster, FindAttackTarget(gangster, findAttackGangsterinAggressors));
		}
	}

	void NormalWayBehaviour(bool findAttackGangsterinAggressors, bool canCover) {
		List<Gangster> idlers = _finder.FindAll(_side, "OnLooksIdlers");

		foreach (Gangster idler in idlers) {
			if (idler.Counters <= 0) Attack(idler, FindAttackTarget(idler, findAttackGangsterinAggressors));
			else if (idler.GetSupportersNumber() == 0 && canCover) Cover(idler, true);
		}
	}
	
	Gangster FindAttackTarget(Gangster idler, bool inAggressors) {
		if (inAggressors && _agressors.Length > 0) {
			return _agressors[Random.Range(0, _agressors.Length)];
		} else {
			// A daltonian side always takes the lowest-HP enemy. Otherwise Random.Range(0, 100)
			// yields 0 to 99, so with the default chance of 40, values 0 to 39 search while
			// ignoring covering enemies.
			return _finder.GetGangster(1 - _side, _finder.FindTarget(idler, 1 - _side, _daltonian ? "lowestHP" : Random.Range(0, 100) < _dontSeeCoverersChance ? "bestTargetWithoutCovers" : "bestTarget"));
		}
	}

	/// <summary>
	/// The order is dropped if the supporter cannot be selected. Any selection left after choosing
	/// the target is cleared, so the next order starts from nothing.
	/// </summary>
	void Support(Gangster supporter, Gangster supportTarget) {
		_selector.OnSelectTarget(supporter);
		
		if (_selector.Target == null) {
			DebugFailedAction("support", supporter);
			return;
		}
		
		_selector.OnSupport();
		_selector.OnSelectTarget(supportTarget);
		
		if (_selector.Target != null) _selector.Target = null;
	}
	
	void Attack(Gangster attacker, Gangster target) {
		_selector.OnSelectTarget(attacker);
		
		if (_selector.Target == null) {
			DebugFailedAction("attack", attacker);
			return;
		}
		
		_selector.OnAttack();
		_selector.OnSelectTarget(target);

		if (_selector.Target != null) _selector.Target = null;
	}
	
	void Cover(Gangster gangster, bool cover) {
		// Returns early when the gangster is already in the requested state or its cover button is
		// blocked, because the same OnCoverSelected call is used both to cover and to stand up.
		if (cover == gangster.Covered || _selector.adviser.GetBlockedButtondForGangster(gangster).Contains("ButtonCover")) return;
		
		_selector.OnSelectTarget(gangster);
		
		if (_selector.Target == null) {
			DebugFailedAction("cover", gangster);
			return;
		}
		
		_selector.OnCoverSelected();
		
		if (_selector.Target != null) _selector.Target = null;
	}

	void DebugFailedAction(string action, Gangster gangster) {}

	/// <summary>
	/// Puts the best match into roles[0]. Only when fightersNum is 5 does it find a second one, by
	/// adding the first to ignoreList and searching again, which also changes a list passed in by
	/// the caller.
	/// </summary>
	void findRoles(Gangster[] roles, string pattern, int fightersNum, List<Gangster> ignoreList) {
		int role = _finder.FindTarget(null, _side, ignoreList, pattern, fightersNum);
		roles[0] = _finder.GetGangster(_side, role);
		
		if (fightersNum == 5 && roles[0]) {
			if (ignoreList == null) ignoreList = new List<Gangster>();
			ignoreList.Add(roles[0]);
			role = _finder.FindTarget(null, _side, ignoreList, pattern, fightersNum);
			roles[1] = _finder.GetGangster(_side, role);
		}
		else {
			roles[1] = null;
		}
	}
}
