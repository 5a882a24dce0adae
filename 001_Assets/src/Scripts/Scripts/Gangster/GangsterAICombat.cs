/*
 * Runs a gangster's combat state machine. Damage, cover changes, wave moves and orders either set
 * a state directly or wait in coroutines until the gangster is idle. Every accepted change posts a
 * matching visual message with _stateParams, whose delay Update then uses to decide when a timed
 * state has finished. Finished states return to IDLING, with these exceptions: COVERING goes to
 * COVER_IDLING, EXECUTING_ORDER with no pending orders goes to RESTING, and RUNNING goes to
 * BREAKING. RESURRECTING kills the gangster and then either revives it or decomposes it, and
 * DECOMPOSING asks for destruction.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GangsterAICombat : GangsterAIBase
{
	public bool idlingJustStarted;
	private bool _hasOrders;
	private Gangster _gangster;

	public void Awake()
	{
        _gangster = GetComponent<Gangster>();
	}

	protected override void SetAnimationState(States state)
	{
		// Once health is at or below zero, only the two death states get through, so waiting
		// coroutines cannot restart other states on a dead gangster.
		if (_gangster.Health <= 0 && state != States.RESURRECTING && state != States.DECOMPOSING)
        {
            return;
        }

        base.SetAnimationState(state);
        // The message is looked up after base has stored the new state; AIMING maps to an empty
        // message.
        _gangster.post.MessageToSelfVisual(GetVisualMessage(state), _gangster, _stateParams);
	}

	public void SetBullets()
	{
		_gangster.OnMakeDamage();
		SetAnimationState(States.SHOOTING);
	}

	public void SetHealth(int value)
	{
		// value is the incoming health, compared with the current one, so this must run before
		// health is updated. For example, 10 to 4 while uncovered gives TAKING_DAMAGE, 10 to 0
		// drops loot and starts RESURRECTING, and a covered hit changes no state.
		if (_gangster.Health > value && value > 0 && !_gangster.Covered)
        {
            SetAnimationState(States.TAKING_DAMAGE);
        }
        else if (_gangster.Health > 0 && value <= 0)
        {
			_gangster.post.MessageToSelfVisual("OnDropVisual", _gangster, _gangster.drop.droppedId);
			SetAnimationState(States.RESURRECTING);
        }
	}

	public void SetCovered(bool value)
	{
        StartCoroutine(WaitAndSetCovered(value));
	}

    IEnumerator WaitAndSetCovered(bool value)
    {
		// Checks again at the end of each frame until the gangster is idle, either in the open or
		// in cover.
		while (_state != States.IDLING && _state != States.COVER_IDLING)
		{
			yield return new WaitForEndOfFrame();
		}

		if (value) 
		{
		    SetAnimationState(States.COVERING);
		}
		else
		{
            SetAnimationState(States.UNCOVERING);
        }
    }

    public void Reflex(ActionTarget p)
    {
        StartCoroutine(WaitReflex(p));
    }

	public void SetWavePositionAndTarget(bool sprint)
	{
		 StartCoroutine(WaitAndSetWavePositionAndTarget(sprint));
	}

	IEnumerator WaitAndSetWavePositionAndTarget(bool sprint)
	{
        // Only open idling counts here; cover idling keeps the coroutine waiting.
        while (_state != States.IDLING)
        {
            yield return new WaitForEndOfFrame();
        }

		_gangster.post.MessageToSelfVisual("SetWavePositionAndTargetVisual", _gangster, new object[] {sprint, _gangster.OpponentId});

		// When the visual side does not report the gangster as far away, no run starts and the
		// state stays IDLING.
		if (_gangster.AskVisual("IsFarAwayVisual"))
		{
			yield return new WaitForEndOfFrame();
			SetAnimationState(sprint ? States.SPRINTING : States.RUNNING);
		}
	}

	public bool IsShooting()
	{
		return _state == States.SHOOTING;
	}

    public bool HasOrders()
    {
        return _hasOrders;
    }

    IEnumerator WaitReflex(ActionTarget p)
    {
        if (p.HasTargetsInARow())
        {
            // _hasOrders stays true across the loop, so each finished order except the last goes
            // back to IDLING and lets the next target start. With 3 enemies, the first two orders
            // end in IDLING. The flag clears right after the third starts, so that one ends in
            // RESTING.
            _hasOrders = true;
            List<Gangster> allEnemies = _gangster.finder.FindAll(1 - _gangster.SceneSide, "OnLooksAll");
            for (int i = 0; i < allEnemies.Count; i++)
            {
                while (!_gangster.IsIdler())
                {
                    yield return new WaitForEndOfFrame();
                }
                _gangster.OpponentId = allEnemies[i].SceneId;

                while (!_gangster.IsIdler())
                {
                    yield return new WaitForEndOfFrame();
                }
                // Both idle waits run again for each target; the target's id and the last-in-row
                // flag are stored on p before the order state starts.
                p.currentIdInARow = _gangster.OpponentId;
                p.isLastInARow = i == allEnemies.Count - 1;
                SetAnimationState(States.EXECUTING_ORDER);
            }
            _hasOrders = false;
        }
        else
        {
            _hasOrders = true;
            if (p.ToOpponent())
            {
                p.g1.OpponentId = p.g2.SceneId;
            }
            else if (p.ToAllEnemies())
            {
                p.g1.OpponentId = CombatSpawner.gangstersNumber / 2;
            }

            while (!_gangster.IsIdler())
            {
                yield return new WaitForEndOfFrame();
            }
            // -1 marks the order as a single target rather than a row.
            p.currentIdInARow = -1;
            SetAnimationState(States.EXECUTING_ORDER);
            _hasOrders = false;
        }
    }

	public bool IsDying()
	{
        return _state == States.RESURRECTING
			|| _state == States.DECOMPOSING
			|| _state == States.TAKING_DAMAGE;
	}

	public bool IsHidden()
	{
		// Hidden covers the dying states and normal running, but not sprinting or breaking.
		return IsDying() || _state == States.RUNNING;
	}

	public bool IsIdling()
	{
		return _state == States.IDLING || _state == States.COVER_IDLING;
	}

	public string DebugState()
	{
		return _state.ToString();		
	}

	public bool IsResting()
	{
		return _state == States.RESTING;
	}

	public bool IsRunning()
	{
		return _state == States.RUNNING || _state == States.BREAKING;
	}

	private string GetVisualMessage(States state)
	{
        switch(_state)
        {
            case States.IDLING:
				return "OnIdleVisual";
            case States.RUNNING:
				return "OnRunVisual";
            case States.RESURRECTING:
				return "OnDeathVisual";
            case States.COVERING:
				return "OnCoverVisual";
            case States.UNCOVERING:
				return "OnUncoverVisual";
            case States.SPRINTING:
				return "OnSprintVisual";
            case States.SHOOTING:
				return "OnShootVisual";
            case States.BREAKING:
				return "OnBreakVisual";
            case States.DECOMPOSING:
				return "OnDecomposeVisual";
            case States.COVER_IDLING:
				return "OnCoverIdleVisual";
            case States.RESTING:
				return "OnRestVisual";
            case States.TAKING_DAMAGE:
				return "OnDamageVisual";
            case States.EXECUTING_ORDER:
				return "OnReflexVisual";
        }

		return string.Empty;
	}

	private void Update()
	{
		// Reset every frame, so the flag is true only until the Update after the one that entered
		// idling.
		idlingJustStarted = false;
	    switch(_state)
        {
            case States.IDLING:
            case States.COVER_IDLING:
                break;
            case States.RUNNING:
                // A finished run goes to BREAKING, which later ends in IDLING through the branch
                // below.
                if (GetStateCompletition() >= 1)
                {
                    SetAnimationState(States.BREAKING);
                }
                break;
            case States.COVERING:
            case States.UNCOVERING:
            case States.SPRINTING:
            case States.BREAKING:
            case States.AIMING:
            case States.SHOOTING:
            case States.EXECUTING_ORDER:
            case States.RESTING:
            case States.TAKING_DAMAGE:
            case States.RESURRECTING:
            case States.DECOMPOSING:
                if (GetStateCompletition() >= 1)
                {
                    if (_state == States.DECOMPOSING)
                    {
                        _gangster.OnNeedDestroy();
                        return;
                    }
                    if (_state == States.RESURRECTING)
                    {
                        _gangster.OnKill();
                        if (_gangster.willRevive)
                        {
                            // After a revive the code falls through to the IDLING transition at
                            // the end.
                            _gangster.OnRevive();
                        }
                        else
                        {
                            SetAnimationState(States.DECOMPOSING);
                            return;
                        }
                    }
                    if (_state == States.COVERING)
                    {
                        idlingJustStarted = true;
                        SetAnimationState(States.COVER_IDLING);
                        return;
                    }
                    if (_state == States.EXECUTING_ORDER
                        && !_hasOrders)
                    {
                        SetAnimationState(States.RESTING);

                        // Clears the target once an order sequence has finished.
                        if (_gangster.OpponentId != -1)
                        {
                            _gangster.OpponentId = -1;
                        }

                        return;
                    }

                    idlingJustStarted = true;
                    SetAnimationState(States.IDLING);
                }
                break;
		}
	}
}
