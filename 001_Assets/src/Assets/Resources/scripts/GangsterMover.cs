/*
 * Moves a gangster's transform toward a run target and turns its model toward a look-at point,
 * stepping both each frame in Update. Init must run first: it parents the model, varies the speed
 * and reads the braking length from the run_end animation. Run and sprint targets set the goal,
 * and StartBreaking eases the speed down over that braking length. Shot targets and longer run
 * targets start a timed turn. Each position change invokes the callback passed to Init.
 */
using System;
using UnityEngine;

public class GangsterMover : MonoBehaviour {
	public float        modelScale  = 2.2f;
	private float       _runSpeed   = 4.0f;
	private	Vector3     _runTargetPosition  = Vector3.zero;
	private Vector3     _lookAtPosition     = Vector3.zero;
	private float       _rotationDelay      = 0.4f;

	private	Transform           _modelControllerTransform;
	private	Transform           _gangsterTransform;
	private Action              _onPositionChanged;
	private float               _breakDuration;
	private	float               _timeTillFinishBreak;
    private	Transform           _rayTarget;
    private	float               _timeTillFinishRotation;
    private	Quaternion          _oldRotation;
	private	CharacterModelController	_modelController;

    public Transform RayTarget {
        get { return _rayTarget; }
    }

	public CharacterModelController	model {
		get { return _modelController; }
	}

	public void	Init (CharacterModelController modelController, Transform gangsterTransform, Action onPositionChanged) {
		_modelController	= modelController;
		_onPositionChanged  = onPositionChanged;
		// Each instance runs at its own speed between 3.5 and 4.5.
		_runSpeed           += UnityEngine.Random.Range( -0.5f, 0.5f );
		
		_gangsterTransform			= gangsterTransform;
		_modelControllerTransform	= modelController.transform;
		
		_modelControllerTransform.parent			= gangsterTransform;
		// The model sits turned 90 degrees inside the gangster, and the Rotate(0, 90, 0) after
		// LookAt in Update keeps that offset.
		_modelControllerTransform.localRotation	= Quaternion.Euler( 0, 90f, 0 );
		_modelControllerTransform.localPosition	= Vector3.zero;
		_modelControllerTransform.localScale		= Vector3.one * modelScale;
		
		_breakDuration	= modelController.GetAnimationDuration( modelController.GenerateGroupAnimation( "run_end" ) );
	}

	public void SetShotTarget( Transform rayTarget ) {
		_rayTarget	= rayTarget;
		if ( _rayTarget != null ) {
			_lookAtPosition	= _rayTarget.position;
			_lookAtPosition.y		= _modelControllerTransform.position.y;
			_rotationDelay				= _modelController.GetAnimationDuration( "stappes" );
			_timeTillFinishRotation	= _rotationDelay;
			_oldRotation				= _modelControllerTransform.rotation;
		}
	}

	public void	SetRunTarget	( Vector3 target ) {
		SetSprintTarget( target );
		// A turn toward the run target starts only when the target is more than one unit away;
		// shorter moves keep the current facing.
		if ( IsFarAway() && TargetOffset().sqrMagnitude > 1.0f ) {
			_lookAtPosition	= _runTargetPosition;
			_lookAtPosition.y		= _modelControllerTransform.position.y;
			_rotationDelay				= _modelController.GetAnimationDuration( "stappes" );
			_timeTillFinishRotation	= _rotationDelay;
			_oldRotation				= _modelControllerTransform.rotation;
		}
	}

	public void	SetSprintTarget( Vector3 target ) {
		_runTargetPosition			= target;
		_runTargetPosition.y           = _modelControllerTransform.position.y;
		// Clearing both timers cancels any turn or braking in progress, so a sprint moves at full
		// speed without turning.
		_timeTillFinishRotation		= 0;
		_timeTillFinishBreak		= 0;
	}

	public void	TeleportToTarget( Vector3 target ) {
		_gangsterTransform.position = target;
		if ( _onPositionChanged != null ) {
			_onPositionChanged();
		}
	}
	
	public float GetTimeToMoveToTarget( bool minusBreaking ) {
		// Braking eases speed from full to zero along a half cosine, averaging half speed, so it
		// covers breakDuration*runSpeed/2. Example: 10 units at speed 4 with breakDuration 1 gives
		// (10 - 2) / 4 = 2 s. The result never drops below 0.
		return Mathf.Max( 0, ( TargetOffset().magnitude - ( minusBreaking ? _breakDuration * _runSpeed / 2.0f : 0 ) ) / _runSpeed );
	}
	
	public void StartBreaking() {
		_timeTillFinishBreak	= _breakDuration;
	}

	public bool	IsFarAway	() {
		// A zero target means none has been set; a distance under 0.1 units counts as arrived.
		return ( _runTargetPosition != Vector3.zero && TargetOffset().sqrMagnitude > 0.01f );
	}
	
	public void StopRotating() {
		_timeTillFinishRotation		= 0;
	}

	public void	Update	() {
		if ( IsFarAway() ) {
			if ( _timeTillFinishBreak > 0 ) {
				_timeTillFinishBreak	-= Time.deltaTime;
			}
			// A timer of exactly zero means no braking and full speed. While braking, the factor
			// falls from 1 at the start to 0 as the timer nears 0.
			float	speedFactor = _timeTillFinishBreak == 0 ? 1.0f : Mathf.Cos( Mathf.PI * ( 1.0f - _timeTillFinishBreak / _breakDuration ) ) / 2.0F + 0.5F;
			float	step   	= Time.deltaTime * speedFactor * _runSpeed;
			// The gangster snaps onto the target when the step would overshoot or once the braking
			// timer has gone negative.
			if ( TargetOffset().magnitude > step && _timeTillFinishBreak >= 0 ) {
				_gangsterTransform.position	+= TargetOffset().normalized * step;
			} else {
				_gangsterTransform.position	= _runTargetPosition;
			}
			if ( _onPositionChanged != null ) {
				_onPositionChanged();
			}
		}

		if ( _timeTillFinishRotation > 0 ) {
			_timeTillFinishRotation	-= Time.deltaTime;
			// The final facing is computed every frame and then blended back toward the start
			// rotation by the remaining fraction. On the frame the timer runs out, the unblended
			// facing is kept.
			_modelControllerTransform.LookAt	( _lookAtPosition, Vector3.up );
			_modelControllerTransform.Rotate	( 0, 90, 0 );
			if ( _timeTillFinishRotation > 0 ) {
				_modelControllerTransform.rotation	= Quaternion.Lerp( _modelControllerTransform.rotation, _oldRotation, _timeTillFinishRotation / _rotationDelay );
			}
		}
	}

	private Vector3	TargetOffset() {
		return _runTargetPosition - _gangsterTransform.position;
	}
}
