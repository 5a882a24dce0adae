/*
 * Holds a reference to the GangsterFlyoff that shows floating combat text.
 */
using UnityEngine;

public class Gangster3DGUI : MonoBehaviour
{
	public GangsterFlyoff flyoff;
}
