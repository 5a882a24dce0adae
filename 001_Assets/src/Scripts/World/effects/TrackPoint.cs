/*
 * A track corner: Track fills distanceToPrev, and waitTime adds pause length to the loop.
 */
using UnityEngine;

public class TrackPoint : MonoBehaviour
{
	public void Start()
	{
		this._transform = base.transform;
	}

	public Vector3 position
	{
		get
		{
			return this._transform.position;
		}
	}

	public float waitTime;

	public float distanceToPrev;

	private Transform _transform;
}
