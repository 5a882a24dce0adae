/*
 * Destroys its own GameObject immediately in Awake, so it never reaches Start.
 */
using UnityEngine;

public class KillItselfOnStart : MonoBehaviour 
{
    private void Awake()
    {
        DestroyImmediate( gameObject );
    }
}
