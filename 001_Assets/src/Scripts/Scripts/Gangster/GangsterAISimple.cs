/*
 * Moves a simple, non-combat gangster about. With a Track, it runs from point to point in a loop.
 * Without one and when not controllable, it idles for 2 s and then runs to a random spot.
 * RunToTarget waits for idle before sending the gangster to a given point. Each run sets the state
 * delay to the travel time, so RUNNING completes on arrival.
 */
using UnityEngine;
using System.Collections;

public class GangsterAISimple : GangsterAIBase
{
	public Track track;
	public bool controllable;
	protected GangsterMover _mover;
	private int _trackPointId;

	private void Awake()
	{
		_mover = GetComponent<GangsterMover>();
	}

    protected override void Start()
    {
        if (track != null)
        {
            RunToTrackPoint();
        }

        base.Start();
    }

	private void RunToTrackPoint()
	{
		_mover.SetRunTarget(track.trackPoints[_trackPointId].transform.position);
        SetAnimationState(States.RUNNING);

		_trackPointId++;
		// The index wraps around, so with 3 points the order is 0, 1, 2, 0.
		_trackPointId %= track.trackPoints.Length;
	}

	public void RunToTarget(Vector3 point)
	{
		StartCoroutine(WaitAndRunToTarget(point));
	}

	IEnumerator WaitAndRunToTarget(Vector3 point)
	{
        // 0 is IDLING, so the run starts only once the gangster is idle.
        while (_state != 0)
        {
            yield return new WaitForEndOfFrame();
        }

        _mover.SetRunTarget(point);
        SetAnimationState(States.RUNNING);
    }

	protected override void SetAnimationState(States state)
	{
		base.SetAnimationState(state);

		switch (_state)
		{
		case States.RUNNING:
			_mover.model.PlayAnimation(_mover.model.GenerateGroupAnimation("run_cycle"), true, ref _stateParams.delay);
			// The ref call first stores the clip length in delay, which this line replaces with
			// the travel time.
			_stateParams.delay = _mover.GetTimeToMoveToTarget(false);
			break;
		case States.IDLING:
			_mover.model.PlayGeneratedAnimation("idle",true, ref _stateParams.delay);
			break;
		}
	}

	private void Update()
    {
        switch(_state)
        {
            case States.IDLING:
			    if (!controllable && Time.time - _stateStartTime > 2.0f)
			    {
				    // The integer overload excludes its upper bound, so x and z each fall between
				    // -4 and 3.
				    _mover.SetRunTarget(new Vector3(Random.Range(-4, 4), 0, Random.Range(-4, 4)));
				    SetAnimationState(States.RUNNING);
			    }
                break;
            case States.RUNNING:
			    if (GetStateCompletition() >= 1)
			    {
				    if (track != null)
				    {
					    RunToTrackPoint();
				    }
				    else
				    {
					    SetAnimationState(States.IDLING);
				    }
			    }
                break;
		}
	}
}
