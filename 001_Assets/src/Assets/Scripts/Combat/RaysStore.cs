/*
 * Pools the combat visuals. Normal, crit and burst rays each have five turns of five rays, and
 * there is one red aiming laser per gangster slot. GetCurrentRays hands out the next turn of a
 * type in rotation, so a turn's rays are reused five calls later. LoadEffect keeps up to
 * MAX_LOADED_EFFECTS effect prefabs cached by path and returns a new instance each call.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Combat/RaysStore")]
public class RaysStore : MonoBehaviour {
    const int _maxTurn = 5;
    const int _maxRays = 5;
    
    public static int raysCounter = 0;

    public GangsterRay rayPrefab;
    public GangsterRay critRayPrefab;
    public GangsterRay burstRayPrefab;
    public GangsterRay laserPrefab;

    /// <summary>
    /// The first index is the ray type: 0 normal, 1 crit, 2 burst, matching the prefab choice in
    /// Start and the RayTypes cast in GetCurrentRays.
    /// </summary>
    GangsterRay[][][] _rays = new GangsterRay[3][][];
    /// <summary>
    /// One laser per gangster slot, indexed by slot id in GetAimingRay.
    /// </summary>
    GangsterRay[] _aimingRays = new GangsterRay[CombatSpawner.gangstersNumber];

    int[] _turns = new int[3]; 
    
    public static int MAX_LOADED_EFFECTS = 5;
    List<GameObject> _effectResources = new List<GameObject>();

    void Start () {
        for (int k = 0; k < 3; ++k) {
            _turns[k] = 0;
            _rays[k] = new GangsterRay[_maxTurn][];
            for (int i = 0; i < _maxTurn; ++i) {
                _rays[k][i] = new GangsterRay[_maxRays];
                for (int j = 0; j < _maxRays; ++j) {
                    _rays[k][i][j] = Instantiate(k == 0 ? rayPrefab : k == 1 ? critRayPrefab : burstRayPrefab, transform.position, transform.rotation) as GangsterRay;
                    _rays[k][i][j].transform.parent = transform;
                }
            }
        }

        for (int i = 0; i < _aimingRays.Length; ++i) {
            _aimingRays[i] = Instantiate(laserPrefab) as GangsterRay;
            _aimingRays[i].transform.parent = transform;
            _aimingRays[i].SetColor(Color.red);
        }
    }

    void Update () {
    }

    public GangsterRay GetAimingRay(int id) {
        return _aimingRays[id];
    }

    public GangsterRay[] GetCurrentRays(RayTypes rayType) {
        // The turn advances before use, so successive calls return turns 1, 2, 3, 4, 0, 1 and so
        // on.
        _turns[(int)rayType]++;
        _turns[(int)rayType] %= _maxTurn;
        return _rays[(int)rayType][_turns[(int)rayType]]; 
    }
	
	/// <summary>
	/// A cached prefab is matched by name. On a miss it is loaded from NewFXs/Abilities, then from
	/// FXs, and renamed to the path so later lookups find it.
	/// </summary>
	public GameObject LoadEffect(string path, bool hide) {
		GameObject resource = null;
		for (int i = 0; i < _effectResources.Count; ++i) {
			if (_effectResources[i] && _effectResources[i].name == path) {
				resource = _effectResources[i];
			}
		}
		
		if (!resource) { 
			resource = Resources.Load("NewFXs/Abilities/" + path) as GameObject;
			if (resource == null) {
				resource = Resources.Load("FXs/" + path) as GameObject;
			}
			if (resource) {
				resource.name = path;
		        // When the cache is full, the earliest added entry is dropped; cache hits do not
		        // change the order.
		        if (_effectResources.Count == MAX_LOADED_EFFECTS) {
					_effectResources.RemoveAt(0);
				}
				_effectResources.Add(resource);
			}
		}
		
        
		GameObject instantiatedObject = Instantiate(resource) as GameObject;

        if (hide) {
            instantiatedObject.SetActiveRecursively(false);
        }

        return instantiatedObject;
	}

    /// <summary>
    /// Destroys the effect after waitTime seconds; the caller has to run it with StartCoroutine.
    /// </summary>
    public IEnumerator DestroyEffect(GameObject effect, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Destroy(effect);
    }
}
