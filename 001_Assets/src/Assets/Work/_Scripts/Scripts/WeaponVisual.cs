/*
 * Drives a weapon's visuals: SetModels parents the held and action models and stores the sounds
 * and ray store, then Start builds muzzle effects and shows the held model. Firing goes through
 * OnSetRayType, which picks normal or boosted effects, then OnShowRay and OnShowFlash; OnShowRay
 * also schedules the explosion action after rayDelay. OnSwitchModel swaps the held model for the
 * action model, and OnFinishThrow ends the throw and hides both.
 */
using UnityEngine;
using System.Collections;

public class WeaponVisual : CombatMonoBehaviourVisual {
	public enum ShootTypes {NORMAL, BOOSTED, NUMBER};
	
	public GameObject[] weaponShotFxPrefabs;
	
	private string _weaponSound, _actionWeaponSound;
	private GameObject _actionModel;
	private GameObject _model;
	private GameObject _actionModelTrail;
	private GameObject _modelDual;
	
	private WeaponShootFx[] _weaponShotFx = new WeaponShootFx[2];
	private WeaponShootFx[] _weaponShotFxDual = new WeaponShootFx[2];

	private WeaponShootFx _currentShotFx, _currentShotFxDual;
	
	private GangsterRay[] _currentRays;
	private RayTypes _fututeRayType;
	
	public float rayLevel = 1.3f;

	private Transform _gunPoseTransform;

	private FunctionAction _explosionAction;
	public static float rayDelay = 0.5f;
	
	private float _timeTillFinishGlue;
	
	/// <summary>
	/// Must run before Start, which dereferences _model in AddFX and OnSwitchModel.
	/// </summary>
	public void SetModels(GameObject model, GameObject dualModel, GameObject actionModel, RaysStore raysStore, string weaponSound, string actionWeaponSound){
		_weaponSound = weaponSound;
		_actionWeaponSound = actionWeaponSound;
		_raysStore = raysStore;
				
		//weapon model
		_model = model;
		if (_model){
			_model.transform.parent = transform;
			_model.transform.localScale = Vector3.one;
			_model.transform.localRotation = Quaternion.identity;
		}
		
		//action model
		_actionModel = actionModel;
		_modelDual = dualModel;
		if (_actionModel){
			_actionModel.transform.parent = transform;
			_actionModel.transform.localScale = Vector3.one;
			if (_actionModel.transform.FindChild("Trail")){
				_actionModelTrail = _actionModel.transform.FindChild("Trail").gameObject;
				_actionModelTrail.renderer.enabled = false;
			}
		}		
	}
	
	void Start(){
		_gunPoseTransform = transform.parent;
		
		AddFX(_model, _weaponShotFx);
		// Dual effects are built only when the object's name contains Dual; otherwise
		// _weaponShotFxDual stays all null, and OnSwitchModel and OnShowFlash check for that.
		if (name.Contains("Dual")) AddFX(_modelDual, _weaponShotFxDual);
		OnSwitchModel(false);

		OnSpawn();
	}
	
	void AddFX(GameObject weaponModel, WeaponShootFx[] weaponShotFx){
		Transform flare = Utils.GetChild("FlareDummy", weaponModel.transform);
		// An enum's hash code is its integer value, so this runs for NORMAL and BOOSTED;
		// weaponShotFxPrefabs needs at least two entries and the model a FlareDummy child.
		for (int i=0; i<ShootTypes.NUMBER.GetHashCode(); ++i){
			GameObject fxPrefab = Instantiate(weaponShotFxPrefabs[i]) as GameObject;
			weaponShotFx[i] = fxPrefab.AddComponent<WeaponShootFx>();
			weaponShotFx[i].name = i==0? "NornamFX" : "BoostedFX";
			weaponShotFx[i].transform.parent = flare;
			weaponShotFx[i].transform.localPosition = Vector3.zero;
			weaponShotFx[i].transform.localRotation = Quaternion.AngleAxis(90, Vector3.right);
		}
	}
	
	void Update(){
		// While the glue timer runs, the gun pose is held at its parent's origin each frame as
		// long as the held model is shown.
		if (_timeTillFinishGlue > 0){
			_timeTillFinishGlue -= Time.deltaTime;
			if (_model.active) _gunPoseTransform.localPosition = Vector3.zero;
		}
	}

	void OnSetRayType(RayTypes type){
		_fututeRayType = type;
		// Index 1 is the BOOSTED effect and 0 the NORMAL one, matching the order built in AddFX.
		_currentShotFx = _weaponShotFx[type==RayTypes.RAY_BOOSTED? 1 : 0];
		_currentShotFxDual = _weaponShotFxDual[type==RayTypes.RAY_BOOSTED? 1 : 0];
	}	

	void OnShowAimingRay(Transform targetTransform){
		Vector3 targetPos = targetTransform.position + Vector3.up*rayLevel;
		_raysStore.GetAimingRay(SceneId).Show(_weaponShotFx[0].transform.position, targetPos, false);
	}

	void OnHideAimingRay(Transform targetTransform){
		_raysStore.GetAimingRay(SceneId).Hide();
	}	
	
	void OnShowSimpleRay(Transform targetTransform){
		Vector3 targetPos = targetTransform.position + Vector3.up*rayLevel;
		_currentRays[0].Show(_currentShotFx.transform.position, targetPos, true);
	}
	
	void OnShowDualRay(Transform targetTransform){
		Vector3 targetPos = targetTransform.position + Vector3.up*rayLevel;
		_currentRays[0].Show(_currentShotFx.transform.position, targetPos, true);		
		_currentRays[1].Show(_currentShotFxDual.transform.position, targetPos, true);		
	}
	
	void OnShowTripleRay(Transform targetTransform){
		Vector3 targetPos = targetTransform.position + Vector3.up*rayLevel;
		// Spreads three rays sideways: left times -0.2, 0 and 0.2 puts the targets 0.2 right,
		// centred and 0.2 left; needs at least three current rays.
		for (int i=0; i<3; ++i) _currentRays[i].Show(_currentShotFx.transform.position, targetPos + Vector3.left*(-0.2f + i*0.2f), true);
	}
	
	public void OnSetExplosionAction(FunctionAction action){
		_explosionAction = action;
	}
	
	public void ClearExplosionAction(){
		_explosionAction = null;
	}

	public void OnSwitchModel(bool action){
		// Returns early when the held model already matches !action and the action model, if any,
		// already matches action.
		if (_model.active == !action && (_actionModel==null || _actionModel.active == action)) return;
		
		if (_actionModel){
			_actionModel.SetActiveRecursively(action);
			_actionModel.renderer.enabled = action;
			if (_actionModel.transform.GetChildCount() > 0) _actionModel.transform.GetChild(0).renderer.enabled = action;
			if (_actionModelTrail) _actionModelTrail.renderer.enabled = action;
		}
		_model.SetActiveRecursively(!action);
		if (_modelDual) _modelDual.SetActiveRecursively(!action);
		
		OnHideFlash();
		for (int i=0; i<ShootTypes.NUMBER.GetHashCode(); ++i) {
			_weaponShotFx[i].Stop();
			if (_weaponShotFxDual[i] != null) _weaponShotFxDual[i].Stop();
		}
		
		// Returning to the held model resets the gun pose to its parent's origin.
		if (!action) _gunPoseTransform.localPosition = Vector3.zero;
	}
	
	public void OnHideModels(){
		OnSwitchModel(false);
		
		// After switching back, the held and dual models are hidden too, leaving no weapon shown.
		_model.SetActiveRecursively(false);
		if (_modelDual) _modelDual.SetActiveRecursively(false);
	}

	public IEnumerator WaitAndApplyFunction(float time){
		yield return new WaitForSeconds(time);
		
		// The action is read when the wait ends, so ClearExplosionAction during the delay cancels
		// it.
		if (_explosionAction) _explosionAction.ApplyFunction();
	}
	
	public void OnShowRay(Transform targetTransform){
		if (!targetTransform) return;
		
		StartCoroutine(WaitAndApplyFunction(rayDelay));
		_currentRays = _raysStore.GetCurrentRays(_fututeRayType);
		// A name containing Shotgun wins over one containing Dual.
		if (name.Contains("Shotgun")) OnShowTripleRay(targetTransform);
		else if (name.Contains("Dual")) OnShowDualRay(targetTransform);
		else OnShowSimpleRay(targetTransform);
	}
	
	public void OnShowFlash(){
		if (_weaponSound != string.Empty) PlaySound(_weaponSound);
		
		if (_currentShotFx) _currentShotFx.Emit();
		if (_currentShotFxDual) _currentShotFxDual.Emit();
	}
	
	public void OnHideFlash(){
	}
	
	public void OnGlueWeapon(float delay){
		_timeTillFinishGlue = delay;
		if (_model.active && _gunPoseTransform) _gunPoseTransform.localPosition = Vector3.zero;
	}

	public void OnFinishThrow(bool withExplosion){
		// Acts only while the held model is hidden, that is after a switch to the action model.
		if (_model.active) return;

		if (withExplosion){
			if (_explosionAction) _explosionAction.ApplyFunction();
			if (_actionWeaponSound != string.Empty) PlaySound(_actionWeaponSound);
		}
		
		if (_actionModelTrail) _actionModelTrail.renderer.enabled = false;
		
		OnHideModels();
	}
}
