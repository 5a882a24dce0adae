/*
 * Turns the object every frame to face the target camera, or the main camera if none is set;
 * onlyVertical keeps the target at the object's height, so it only yaws.
 */
using UnityEngine;

public class CameraOriented : MonoBehaviour {
	
	public GameObject TargetCamera;
	public bool onlyVertical;
	
	private Transform _transform;
	private Transform _cameraTransform;
	private Vector3 _target;

    private void Start() {
		if (TargetCamera == null)
		{
			TargetCamera = Camera.main.gameObject;
		}
		_cameraTransform = TargetCamera.transform;
		_transform = transform;
	}
	
	void Update () {
		_target = _cameraTransform.position;
		
		if (onlyVertical) {
			_target.y = _transform.position.y;
		}
		_transform.LookAt(_target);
	}
}
