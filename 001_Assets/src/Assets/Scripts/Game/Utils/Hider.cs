/*
 * Deactivates its own GameObject and all its children once, on Start.
 */
using UnityEngine;

public class Hider : MonoBehaviour 
{
	void Start() 
    {
        gameObject.SetActiveRecursively( false );
	}
}
