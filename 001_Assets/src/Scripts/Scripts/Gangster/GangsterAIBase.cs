/*
 * Holds a state, its start time and a delay, and turns elapsed time into a completion fraction for
 * subclasses to poll. A delay of 0 means done at once, and -1 means the state stays open until
 * something else changes it.
 */
using UnityEngine;

public class GangsterAIBase : MonoBehaviour
{
	public class StateParams
	{
		public float delay = -1.0f;
	}

	protected enum States
	{
		IDLING = 0,
		COVER_IDLING,
		COVERING,
		UNCOVERING,
		RUNNING,
		SPRINTING,
		BREAKING,
		AIMING,
		SHOOTING,
		EXECUTING_ORDER,
		RESTING,
		TAKING_DAMAGE,
		RESURRECTING,
		DECOMPOSING,
	}

	protected float _stateStartTime;
	protected States _state;
	protected StateParams _stateParams = new StateParams();

    protected float GetStateCompletition()
    {
        // state started NOW
        if (_stateParams.delay == 0)
        {
            return 1;
        }

        // state will be alive until some other event
        if (_stateParams.delay == -1)
        {
            return 0;
        }

		// For example, a delay of 2 s with 1 s elapsed gives 0.5. SetAnimationState does not reset
		// delay, so a subclass must set it for each timed state.
		return (Time.time - _stateStartTime)/_stateParams.delay;
    }

    protected virtual void Start()
    {
        // Zero is IDLING, so this only re-enters idle when nothing has set another state before
        // Start.
        if (_state == 0)
        {
            SetAnimationState(States.IDLING);
        }
    }

	protected virtual void SetAnimationState(States state)
	{
		_state = state;
		_stateStartTime = Time.time;
	}
}
