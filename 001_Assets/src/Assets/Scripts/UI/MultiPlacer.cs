/*
 * Moves the object to one of several preset local positions by index, and can restore the position
 * it had in Awake.
 */
using UnityEngine;

public class MultiPlacer : MonoBehaviour
{
	public		Vector3[]		positions;
	private		Vector3			initPosition;

	void Awake()
	{
		initPosition = transform.localPosition;
	}

	public void SetPosition( int index )
	{
		// An index past the end leaves the position unchanged.
		if ( index < positions.Length )
		{
			transform.localPosition = positions[index];
		}
	}

	public void SetInitPosition()
	{
		transform.localPosition = initPosition;
	}
}
