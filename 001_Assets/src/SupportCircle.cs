/*
 * Shows a flat square mesh of side twice radius that follows another transform across the ground.
 * Awake builds the mesh, stores its own position and deactivates the object; SetTransform picks
 * the transform to follow, and Update copies its X and Z each frame while keeping the starting
 * height.
 */
using UnityEngine;

public class SupportCircle : MonoBehaviour
{
	public float radius = 1f;
	
	private MeshFilter _meshFilter;
	private Transform _transform;
	private Transform _transform1;
	private Vector3 _position;
	
	void Awake()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_meshFilter.mesh = CreateMesh();
		gameObject.SetActiveRecursively(false);
		
		_transform = transform;
		_position = _transform.position;
	}
	
	void Update()
	{
		_position.x = _transform1.position.x;
		_position.z = _transform1.position.z;
		
		_transform.position = _position;
	}
	
	public void SetTransform(Transform transform1)
	{
		_transform1 = transform1;
	}
	
	private Mesh CreateMesh()
	{
		float x = 0f, z = 0f;
		
		// Four corners around the local origin, each mapped to a corner of the texture, joined
		// into two triangles.
		return new Mesh {
			vertices = new Vector3[] {
				new Vector3(x-radius, 0f, z-radius),
				new Vector3(x-radius, 0f, z+radius),
				new Vector3(x+radius, 0f, z+radius),
				new Vector3(x+radius, 0f, z-radius)},
			uv = new Vector2[] {
				new Vector2(0, 0),
				new Vector2(0, 1),
				new Vector2(1, 1),
				new Vector2(1, 0)},
			triangles = new int[] { 0, 1, 2, 2, 3, 0 }
		};
	}
}
