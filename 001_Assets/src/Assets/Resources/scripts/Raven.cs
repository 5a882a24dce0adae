/*
 * Flies the object in a horizontal circle of the given radius around its start position, one lap
 * every rotationTime seconds.
 */
using UnityEngine;

public class Raven : MonoBehaviour {
	public float radius = 5.0f;
	public float rotationTime = 5.0f;
	public float animSpeed = 1.0f;
	
	private Vector3 center;
	private Vector3 rotation;
 	
	// Use this for initialization
	void Start () {
		center = transform.position;
		rotation = transform.rotation.eulerAngles;
		animation["fly"].wrapMode = WrapMode.Loop;
		animation["fly"].speed = animSpeed;
		animation.Play("fly");
	}
	
	// Update is called once per frame
	void Update () {
		float angle = rotation.y + Time.time * 2 * Mathf.PI / rotationTime;
		Vector3 offset = radius * new Vector3( Mathf.Cos( angle ), 0, Mathf.Sin( angle ) );
		transform.position = center + offset;
		// It faces along the radius turned 90 degrees; a negative rotationTime reverses both
		// direction and facing.
		transform.forward = Quaternion.AngleAxis( Mathf.Sign( rotationTime ) * ( -90 ), Vector3.up ) * offset;
	}
}
