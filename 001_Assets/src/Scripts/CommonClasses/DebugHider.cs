using UnityEngine;

/// <summary>
/// Debug hider.
/// </summary>
public class DebugHider : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		// Hides this object and all its children as soon as the scene starts.
		gameObject.SetActiveRecursively(false);
	}
}
