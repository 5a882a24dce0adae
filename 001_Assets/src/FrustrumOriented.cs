/*
 * Billboards the object parallel to the camera's view plane and scales it by depth along the
 * camera's forward; with size 0.1, a depth of 20 gives scale 2.
 */
using UnityEngine;

public class FrustrumOriented : MonoBehaviour 
{	
	public GameObject TargetCamera;
	public bool onlyVertical;
	public float size = 0.1f;
	
	private Transform _transform;
	private Transform _cameraTransform;
	private Vector3 _target;
	
	private void Start()
	{
		if (TargetCamera == null)
		{
			TargetCamera = Camera.main.gameObject;
		}
		_cameraTransform = TargetCamera.transform;
		_transform = transform;
	}
	
	private void Update () 
	{
		_target = _transform.position - _cameraTransform.forward;
		
		if (onlyVertical) 
		{
			_target.y = _transform.position.y;
		}
		
		// Depth is measured along the camera's forward, not as straight-line distance.
		float distance = Vector3.Dot(_cameraTransform.position - _transform.position, _cameraTransform.forward);
		_transform.localScale = Vector3.one * size * Mathf.Abs(distance);
		_transform.LookAt(_target);
	}
}
