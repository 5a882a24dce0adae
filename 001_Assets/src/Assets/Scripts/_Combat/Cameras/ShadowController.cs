using UnityEngine;

public class ShadowController : MonoBehaviour
{
	private Camera _camera;
	private float _baseSize;
	private float _baseHeight;

	void Awake()
	{
		_camera = GetComponent<Camera>();
		if (_camera != null)
		{
			_baseSize = _camera.orthographicSize;
		}
		_baseHeight = transform.position.y;
	}

	public void UpdateProjectionScaledMatrix()
	{
		if (_camera == null || Mathf.Approximately(_baseHeight, 0f))
		{
			return;
		}
		_camera.orthographicSize = _baseSize * transform.position.y / _baseHeight;
	}
}
