/*
 * Presents one gangster in combat. Named handlers take game events and turn them into model
 * animations, into movement through the sibling GangsterMover, into HUD updates through
 * GangsterGUI, and into weapon effects sent as post messages addressed by SceneSide and SceneId.
 * SetModel must run before the other handlers, since it stores the model, GUI, mover and hips
 * transform they rely on. Animation handlers pass stateParams.delay by ref to the model
 * controller, and the run handlers overwrite it with a travel time. Queries return their result in
 * the first slot of an array the caller passes.
 */
using System.Collections;
using Zenmetor.Localization;
using UnityEngine;

public class GangsterVisual : CombatMonoBehaviourVisual, IFillableFromTable {
    public string	diedSound	= string.Empty;
    public string	hitSound	= string.Empty;
    public bool		boosted;
    public LayerMask lightCullingLayerAfterDeath;

    private string				_refexAnimationName		= string.Empty;
    private	GameObject			_chalkEffect;
    private	int					_deathIndex;
    private GangsterGUI			_gui;
    private RGSupportCurve		_supportCurve;
    private	GameObject			_supportCircle;
    private CharacterModelController	_modelController;
    private Transform			_stomachTransform;
    private GangsterMover		_mover;
    private	bool				_abilityAiming;

    #region IFillableFromTable implementation
    /// <summary>
    /// Reads the two sound names from the "Died sound" and "Hit sound" entries and always reports
    /// success.
    /// </summary>
    bool IFillableFromTable.FillFromTable( Table table ) {
        diedSound  = table.GetValue("Died sound");
        hitSound   = table.GetValue("Hit sound");
        return true;
    }
    #endregion
	
	public void OnHealthChanged( HealhMessageParams healthParams ) {
		if ( _gui )
			_gui.SetHealth( healthParams.health, healthParams.healthMax );
	}

	/// <summary>
	/// Expects at least two values, which go to the GUI in order.
	/// </summary>
	public void OnTargetingPotentialDamageChanged( int[] parameters ) {
		_gui.SetTargetingDamage( parameters[0], parameters[1] );
	}

	public void OnTotalPotentialDamageChanged( int damage ) {
		_gui.SetTotalDamage( damage );
	}

	public void OnCountersChanged( int value ) {
		if ( _gui ) {
			_gui.SetCounter( value );
		}
	}

	public void OnSupportersChanged( int value ) {
		_supportCircle.gameObject.SetActiveRecursively( value > 0 );
	}

	public void SetModel( CharacterModelController modelController, RaysStore raysStore, GameObject corpsesStore, GangsterGUI gui, RGSupportCurve supportCurve, GameObject supportCircle ) {
		_gui	= gui;
		_raysStore			= raysStore;
		_supportCurve		= supportCurve;
		if ( _supportCurve ) {
			_supportCurve.transform.parent		= transform;
		}
		_supportCircle		= supportCircle;
		if ( _supportCircle ) {
			_supportCircle.transform.parent		= transform;
		}
		// The int overload excludes the upper bound, so this gives 1 to 6. The one index selects
		// the matching Corpse effect, death animation and corpse animation.
		_deathIndex	= UnityEngine.Random.Range( 1, 7 );
		if ( _raysStore ) {
			_chalkEffect	= _raysStore.LoadEffect( "Corpse" + _deathIndex, true );
			_chalkEffect.transform.parent	= corpsesStore.transform;
			Destroy( _chalkEffect.animation );
		}
		
		_modelController			= modelController;

		_mover	= GetComponent<GangsterMover>();
		// The mover calls OnPositionChanged on every move, which recomputes the GUI position.
		_mover.Init( modelController, transform, OnPositionChanged );

		// The Hips bone is the point opponents aim at and the spot where the chalk mark is placed.
		_stomachTransform	= Utils.GetChild( "Hips", _modelController.Model.transform );

		if ( _supportCircle ) {
			_supportCircle.transform.parent			= transform;
			_supportCircle.transform.localPosition	= new Vector3( 0, 0.2f, 0 );
			_supportCircle.SetActiveRecursively( false );
		}
	}

	protected	void	Awake	() {
	}
	
	public override void OnSpawn() {
		// Assigned before base.OnSpawn runs, so the base call sees the model's object.
		_gameObjectForlightCullingLayer	= _modelController.gameObject;
		base.OnSpawn();
	}

	public void OnStartVisual() {
		OnShowFlash( false );
		_gui.Hide( false );
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.Clear();
		}
	}
	
	public void OnReviveVisual() {
		_gui.StopDieAnimation();
		_gui.UpdateData();
		_gui.Hide( false );
	}

	public void OnWinVisual() {
		OnOutline( false );
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.Clear();
		}
	}
	
	public void TeleportToTarget( Vector3 position ) {
		_mover.TeleportToTarget( position );
	}

	public void OnPositionChanged() {
		if ( _gui ) {
			_gui.CalcGuiPosition();
		}
	}

	public void OnChangeScale( float scale ) {
		_modelController.transform.localScale	= Vector3.one * scale;
	}

	public void OnChangeAnimationSpeed() {
		_modelController.OnChangeAnimationSpeed();
	}

	/// <summary>
	/// Writes the result into objects[0], so the caller must supply an array of at least one
	/// element.
	/// </summary>
	public	void	IsFarAwayVisual( bool[] objects ) {
		objects[0]	= _mover.IsFarAway();
	}
	
	public	void	IsStappingVisual( bool[] objects ) {
		objects[0]	= _modelController.IsPlayingAnimation( "stappes" );
	}
	
	public	void	OnRunVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( _modelController.GenerateGroupAnimation( "run_cycle" ), true, ref stateParams.delay );
		// The looping run cycle plays, then the delay is replaced by the travel time up to the
		// point where braking must begin.
		stateParams.delay	= _mover.GetTimeToMoveToTarget( true );
	}

	public	void	OnSprintVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( _modelController.GenerateGroupAnimation( "run_cycle" ), true, ref stateParams.delay );
		// Sprinting has no braking phase, so the delay covers the full distance.
		stateParams.delay	= _mover.GetTimeToMoveToTarget( false );
	}

	public	void	OnBreakVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( _modelController.GenerateGroupAnimation( "run_end" ), false, ref stateParams.delay );
		// Braking lasts breakDuration, which Init read from this same run_end animation, so the
		// slowdown matches the clip.
		_mover.StartBreaking();
	}
	
	public	void	OnIdleVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayGeneratedAnimation( "idle", true, ref stateParams.delay );
	}
	
	public	void	OnCoverIdleVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( "cover_idle", true, ref stateParams.delay);
	}

	public	void	OnUncoverVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( "cover_end", false, ref stateParams.delay );
	}
	
	public	void	OnCoverVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( "cover_start", false, ref stateParams.delay );
	}
	
	public	void	OnRestVisual	( GangsterAIBase.StateParams stateParams ) {
		post.MessageToWeaponVisual("OnSwitchModel", SceneSide, SceneId, false	);
		_modelController.PlayGeneratedAnimation( "idle", false, ref stateParams.delay );
	}
	
	/// <summary>
	/// "Empty" hides the weapon models and any other non-empty name switches models in, both after
	/// the cross-fade delay. An empty name sends nothing. The animation name is stored for
	/// OnReflexVisual, so this must run first.
	/// </summary>
	void PrepareReflex( ReflexInfo p ) {
		if ( p.weaponName == "Empty" ) {
			StartCoroutine( post.WaitAndMessageToWeaponVisual( _modelController.crossFadeDelay, "OnHideModels", SceneSide, SceneId, null ) );
		} else if ( p.weaponName != string.Empty ) {
			StartCoroutine( post.WaitAndMessageToWeaponVisual( _modelController.crossFadeDelay, "OnSwitchModel", SceneSide, SceneId, true ) );
		}
		_refexAnimationName	= p.animationName;
	}
	
	void OnReflexVisual( GangsterAIBase.StateParams stateParams ) {
		post.MessageToWeaponVisual( "OnSetRayType", SceneSide, SceneId, RayTypes.RAY_BURST );
		_modelController.PlayAnimation( _refexAnimationName, false, ref stateParams.delay );
	}
	
	public	void	OnDamageVisual	( GangsterAIBase.StateParams stateParams ) {
		// On ints Random.Range(1, 3) yields 1 or 2, choosing damage1 or damage2.
		_modelController.PlayAnimation( "damage" + Random.Range( 1, 3 ), false, ref stateParams.delay );
	}

	public void OnDeathVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( "death" + _deathIndex, false, ref stateParams.delay );
		// Cancels any turn in progress so the body stops rotating while it dies.
		_mover.StopRotating();
		PlaySound( diedSound );
	}

	public void OnDropVisual( string droppedId ) {
		_gui.StartDieAnimation( droppedId );
	}

	public	void	OnDecomposeVisual( GangsterAIBase.StateParams stateParams ) {
		_modelController.PlayAnimation( "corpse" + _deathIndex, false, ref stateParams.delay );
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.Clear();
		}
		OnShowChalkEffect();
		// After death the light culling layer switches to the inspector-set mask.
		lightCullingLayer	= lightCullingLayerAfterDeath;
		UpdateLightCullingLayer();
	}

	public override void OnKillVisual() {
		base.OnKillVisual();
		_gui.StopDieAnimation();
	}

	public	void	OnShootVisual( GangsterAIBase.StateParams stateParams ) {
		// The aiming ray is hidden before the ray type is chosen: a super burst when boosted,
		// otherwise a normal burst.
		post.MessageToWeaponVisual( "OnHideAimingRay", SceneSide, SceneId, _mover.RayTarget );
		post.MessageToWeaponVisual( "OnSetRayType", SceneSide, SceneId, boosted ? RayTypes.RAY_SUPERBURST : RayTypes.RAY_BURST );
		_modelController.PlayGeneratedAnimation( "shoot", false, ref stateParams.delay );
	}

	public void OnDestroyShieldVisual() {
	}
	
	public	void	OnShowFlash( bool show ) {
		if ( show ) {
			// Showing aims the ray at the current shot target before the flash appears; hiding
			// only removes the flash.
			post.MessageToWeaponVisual( "OnShowRay", SceneSide, SceneId, _mover.RayTarget );
			post.MessageToWeaponVisual( "OnShowFlash", SceneSide, SceneId, null );
		} else {
			post.MessageToWeaponVisual( "OnHideFlash", SceneSide, SceneId, null );
		}
	}

	public	void	SetWavePositionAndTargetVisual( object[]	objects ) {
		// objects[0] is the sprint flag and objects[1] is the opponent id, -1 for none. 1 -
		// SceneSide is the other of sides 0 and 1.
		int  id     = (int)objects[1];
		bool sprint = (bool)objects[0];
		if ( sprint ) {
			_mover.SetSprintTarget( finder.GetWavePosition( SceneSide, SceneId ) );
		} else {
			_mover.SetRunTarget( finder.GetWavePosition( SceneSide, SceneId ) );
		}
		if ( id != -1 ) {
			if ( finder.GetVisual( 1 - SceneSide, id ) ) {
				// While the gangster is still moving, aiming waits for the travel time (minus
				// braking when running) and is then triggered by a SetTargetForShot message, so
				// the turn happens on arrival.
				if ( _mover.IsFarAway() ) {
					StartCoroutine( post.WaitAndMessageToVisual( _mover.GetTimeToMoveToTarget( !sprint ), "SetTargetForShot", SceneSide, SceneId, id ) );
				} else {
					SetTargetForShot( id );
				}
			} else {
				// If the opponent's visual is gone, the gangster aims at that opponent's spawn
				// point instead.
				SetSpawnForShot( id );
			}
		} else {
			// With no opponent, the gangster aims at the opposing spawn point that carries its own
			// SceneId.
			SetSpawnForShot( SceneId );
		}
	}

	private void SetTargetForShot( int opponentId ) {
		float	animationDuration	= 0;
		// The turn animation is queued and its length read, so the aiming ray appears only after
		// the turn has played.
		_modelController.AddAnimation( "stappes", ref animationDuration );
		_mover.SetShotTarget( finder.GetVisual( 1 - SceneSide, opponentId )._stomachTransform );
		post.MessageToWeaponVisual( "OnHideAimingRay", SceneSide, SceneId, _mover.RayTarget );
		// During ability aiming the old ray is still hidden, but no new ray or potential-damage
		// request is sent.
		if ( !_abilityAiming ) {
			StartCoroutine( post.WaitAndMessageToWeaponVisual( animationDuration, "OnShowAimingRay", SceneSide, SceneId, _mover.RayTarget ) );
			post.MessageToGangster( "OnMakePotentialDamage", SceneSide, SceneId, false );
		}
	}

	private void SetSpawnForShot(int spawnId) {
		float	animationDuration	= 0;
		_modelController.AddAnimation( "stappes", ref animationDuration );
		// Without a spawn point, the previous shot target stays in place.
		if ( finder.GetGangsterSpawnPoint( 1 - SceneSide, spawnId ) ) {
			_mover.SetShotTarget( finder.GetGangsterSpawnPoint( 1 - SceneSide, spawnId ).transform );
		}
		post.MessageToWeaponVisual( "OnHideAimingRay", SceneSide, SceneId, _mover.RayTarget );
	}
		
	private void SetTargetForSupport( int supportId ) {
		// The curve is shown only for a real supporter id. It sits at the hips' x and z, at the
		// support circle's height.
		_supportCurve.gameObject.SetActiveRecursively( supportId != -1 );
		_supportCurve.transform.position	= new Vector3( _stomachTransform.position.x, _supportCircle.transform.position.y, _stomachTransform.position.z );
		if ( supportId != -1 ) {
			GangsterVisual	anotherGangster	= finder.GetVisual( SceneSide, supportId );
			_supportCurve.SetTransforms( transform, anotherGangster.transform, SceneId, anotherGangster.SceneId, SceneSide );
		}
	}
	
	public	void	OnAbsorbedVisual() {
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.OnShowFlowout( Strings.GetString( "IDS_TEXTS_ABSORBED" ), Color.white, "absorbed" );
		}
	}
	
	public void	OnTakeCritDamageVisual( int damage ) {
		// Flyoffs appear only when a GUI with a flyoff exists; the hit sound plays either way.
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.OnShowFlowout( damage.ToString(), Color.red, "crit" );
		}
		PlaySound( hitSound );
	}
	
	public void	OnTakeDamageVisual( int damage ) {
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.OnShowFlowout( damage.ToString(), Color.red, "damage" );
		}
		PlaySound( hitSound );
	}

	public void	OnTakeHealthVisual( int addedHealth ) {
		if ( _gui && _gui.gui3D.flyoff != null ) {
			_gui.gui3D.flyoff.OnShowFlowout( addedHealth.ToString(), Color.green, "health" );
		}
	}

	public void OnOutline( bool turnOn ) {
		_modelController.SetOutlineShader( turnOn );
		if (turnOn) {
			_gui.OnSelect();
		} else {
			_gui.OnDeselect();
		}
	}
	
	public void OnEnableSelection( bool enable ) {
		_gui.SetEnable( enable );
	}
	
	private void OnShowChalkEffect() {
		// The chalk mark is skipped on graphics devices whose name contains PowerVR.
		if ( SystemInfo.graphicsDeviceName.IndexOf( "PowerVR" ) != -1 ) {
			return;
		}
		Transform	effectTransform	= _chalkEffect.transform;
		effectTransform.localScale	= _modelController.transform.localScale;
		effectTransform.position	= _stomachTransform.position;
		// The effect keeps its own rotation, turned by the model's rotation so it lines up with
		// the body.
		effectTransform.rotation	= _modelController.transform.rotation * effectTransform.rotation;
		_chalkEffect.SetActiveRecursively( true );
	}
	
	public void OnCheckAbilityReady() {
		if ( SceneSide == CombatSpawner.ourSide ) {
			_gui.SetEnableAbilityReadyAnimation( true );
		}
	}
	
	public void OnCheckAbilityUncharged() {
		if (SceneSide == CombatSpawner.ourSide) {
			_gui.SetEnableAbilityReadyAnimation( false );
		}
	}

	public	void	OnGUIStateChanged( Gangster g ) {
		if ( _gui==null ) {
			return;
		}
		
		// Priority is cover, then attack, then support, then idle.
		if ( g.Covered ) {
			_gui.SetGUIState( GangsterGUI.GUIState.COVER );
		} else if ( g.OpponentId != -1 ) {
			_gui.SetGUIState( GangsterGUI.GUIState.ATTACK );
		} else if ( g.SupportId != -1 ) {
			_gui.SetGUIState( GangsterGUI.GUIState.SUPPORT );
		} else {
			_gui.SetGUIState( GangsterGUI.GUIState.IDLE );
		}
	}
	
	public	void	OnAbilityAiming( bool ability ) {
		_abilityAiming	= ability;
	}

	public override void OnShowEffect( EffectInfo info ) {
		// An effect is held back while the gangster is moving and shown once it arrives.
		if ( _mover.IsFarAway() ) {
			StartCoroutine( WaitMovingAndShowEffect( info ) );
		} else {
			base.OnShowEffect( info );
		}
	}

	IEnumerator WaitMovingAndShowEffect( EffectInfo info ) {
		while ( _mover.IsFarAway() ) {
			yield return new WaitForEndOfFrame();
		}
		// This call goes through OnShowEffect again, which now reaches the base class because
		// IsFarAway just returned false.
		OnShowEffect( info );
	}
}
