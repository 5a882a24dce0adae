/*
 * Draws an animated flat path of five quads on this object's mesh, linking two tracked transforms
 * through a middle x. The path runs from the first endpoint to the middle, turns a corner, runs
 * along z, turns a second corner and runs out to the second endpoint. SetTransforms must supply
 * the endpoints before the object is activated, because Update reads them every frame. Update
 * rebuilds the quads through SetPositions when an endpoint moves. Every frameDelay seconds it
 * steps all UVs through three frames of a texture strip.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupportCurve : MonoBehaviour
{
	/// <summary>
	/// Single digits are straight pieces. Corners are tens*10+units, where tens is the incoming
	/// run's direction and units the outgoing one: RIGHT then BACKWARD gives 12, RIGHT_BACKWARD.
	/// </summary>
	enum Direction
	{
		RIGHT = 1, BACKWARD = 2, LEFT = 3, FORWARD = 4, 
		BACKWARD_RIGHT = 21, BACKWARD_LEFT = 23, FORWARD_RIGHT = 41, FORWARD_LEFT = 43, 
		RIGHT_BACKWARD = 12, LEFT_BACKWARD = 32, RIGHT_FORWARD = 14, LEFT_FORWARD = 34
	}
	
	public float halfWidth = 0.15f;
	
	private MeshFilter _meshFilter;
	
	public float frameDelay = 0.3f;
	
	private Transform _transform;
	private Transform _transform1;
	private Transform _transform2;
	private Vector3 _position1;
	private Vector3 _position2;
	private Vector3 _middle;
	private float _zOffset;
	
	private int _polies = 5;
	/// <summary>
	/// Pixel widths of the strip: three straight frames of image1Width, then three corners of
	/// image2Width, so 3*20 + 3*72 = 276 = imageWidth.
	/// </summary>
	private float image1Width = 20f;
	private float image2Width = 72f;
	private float imageWidth = 276f;
	private float imageHeight = 72f;
	private int _frame;
	private int _oldFrame;
	private float _timeTillNextFrame;
	
	/// <summary>
	/// Builds the zeroed quads and hides the object until it is activated.
	/// </summary>
	void Awake()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_meshFilter.mesh = CreateMesh();
		gameObject.SetActiveRecursively(false);
		_transform = transform;
	}
	
	void Update()
	{
		// Rebuilds only when an endpoint has moved more than about 0.32 units (squared distance
		// 0.1) from the last built position.
		if ((_position1 - _transform1.position).sqrMagnitude > 0.1f || (_position2 - _transform2.position).sqrMagnitude > 0.1f)
		{
			_position1 = _transform1.position;
			_position2 = _transform2.position;
			SetPositions(_position1, _position2, _middle);
		}
		
		// The timer is positive only after SetPositions has run. Adding frameDelay keeps the
		// overshoot, so frames stay on schedule, and the frame wraps from 2 back to 0.
		if (_timeTillNextFrame > 0)
		{
			_timeTillNextFrame -= Time.deltaTime;
			if (_timeTillNextFrame < 0)
			{
				_timeTillNextFrame += frameDelay;
				_oldFrame = _frame;
				_frame++;
				if (_frame >= 3)
				{
					_frame = 0;
				}

				for (int i = 0; i < _polies; i++)
				{
					AnimateUI(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Steps outward from this side's wave position, away from the other side's, by (sceneId + 12)
	/// / 8 units: sceneId 0 gives 1.5, and 1 gives 1.625.
	/// </summary>
	public Vector3 GetMiddle(CombatFinder finder, int sceneSide, int sceneId)
	{
		return finder.GetWavePosition(sceneSide, 0) + (finder.GetWavePosition(sceneSide, 0) - finder.GetWavePosition(1-sceneSide, 0)).normalized * (sceneId + 12) / 8.0f;
	}
	
	public void SetTransforms(Transform transform1, Transform transform2, Vector3 middle, int sceneId)
	{
		_transform1 = transform1;
		_transform2 = transform2;
		_middle = middle;
		// sceneId 0 pushes the second endpoint 0.5 along local z, and sceneId 2 pushes it 0.
		_zOffset = (2 - sceneId) / 4.0f;
	}
	
	private void SetPositions(Vector3 position1, Vector3 position2, Vector3 middle)
	{
		position1 = _transform.worldToLocalMatrix.MultiplyPoint3x4(position1);
		position2 = _transform.worldToLocalMatrix.MultiplyPoint3x4(position2);
		position2.z += _zOffset;
		float middleX = _transform.worldToLocalMatrix.MultiplyPoint3x4(middle).x;
		// Moves the second endpoint 0.8 units in the direction from the first endpoint toward the
		// middle.
		position2.x += (position1.x < middleX ? 1 : -1) * 0.8f;
		
		// A rebuild restarts the animation at frame 0, so the UVs written below carry no frame
		// offset.
		_timeTillNextFrame = frameDelay;
		_frame = 0;
		_oldFrame = 0;
		
		// Runs are shortened at the corner end by halfWidth + border + halfWidth*(72/20 - 1),
		// which with defaults is 0.15 + 0.315 + 0.39 = 0.855.
		float border = halfWidth * 2.1f;
		ChangePolygon(0, (position1.x + middleX + (halfWidth + border + halfWidth * (image2Width / image1Width - 1)) * (position1.x < middleX ? -1 : 1)) / 2,
			position1.z,
			Mathf.Abs(middleX - position1.x) / 2 - halfWidth / 2 - border / 2 - halfWidth * (image2Width / image1Width - 1) / 2,
			halfWidth,
			(position1.x < middleX ? Direction.RIGHT : Direction.LEFT)
		);
		
		// Corner quads have a half size of halfWidth*72/20 = 0.54 and are offset by border from
		// the corner point toward the runs they join.
		ChangePolygon(1, middleX + border * (position1.x < middleX ? -1 : 1),
			position1.z + border * (position1.z > position2.z ? -1 : 1),
			halfWidth * image2Width / image1Width,
			halfWidth * image2Width / image1Width,
			(Direction)((int)(position1.x < middleX ? Direction.RIGHT : Direction.LEFT) * 10 + (int)(position1.z < position2.z ? Direction.BACKWARD : Direction.FORWARD))
		);
		
		// The z run spans the gap between the endpoints' z values, shortened at both ends to leave
		// room for the corners.
		ChangePolygon(2, middleX,
			(position1.z + position2.z) / 2,
			halfWidth,
			Mathf.Abs(position1.z - position2.z) / 2 - halfWidth - border - halfWidth * (image2Width / image1Width - 1),
			position1.z < position2.z ? Direction.BACKWARD : Direction.FORWARD
		);
		
		// The second corner puts the vertical direction in the tens and the outgoing side in the
		// units, so BACKWARD then LEFT is 23.
		ChangePolygon(3, middleX + border * (position2.x < middleX ? -1 : 1),
			position2.z + border * (position1.z < position2.z ? -1 : 1),
			halfWidth * image2Width / image1Width,
			halfWidth * image2Width / image1Width,
			(Direction)((int)(position2.x < middleX ? Direction.LEFT : Direction.RIGHT) + (int)(position1.z < position2.z ? Direction.BACKWARD : Direction.FORWARD) * 10)
		);
		
		ChangePolygon(4, (position2.x + middleX + (halfWidth + border + halfWidth * (image2Width / image1Width - 1)) * (position2.x < middleX ? -1 : 1)) / 2,
			position2.z,
			Mathf.Abs(middleX - position2.x) / 2 - halfWidth / 2 - border / 2 - halfWidth * (image2Width / image1Width - 1) / 2,
			halfWidth,
			position2.x < middleX ? Direction.LEFT : Direction.RIGHT
		);
	}
	
	/// <summary>
	/// Allocates _polies quads with zero vertices and UVs. ChangePolygon later overwrites each
	/// quad's four slots in place.
	/// </summary>
	private Mesh CreateMesh()
	{
		Mesh mesh = new Mesh();
		
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		for (int i = 0; i < _polies; i++)
		{
			AddPolygon(vertices, uv, triangles);
		}
		
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
	
	/// <summary>
	/// Indices are offset by start, the vertex count before appending, so the triangles (0,1,2) and
	/// (2,3,0) point into this quad.
	/// </summary>
	private void AddPolygon(List<Vector3> vertices, List<Vector2> uv, List<int> triangles)
	{
		int start = vertices.Count;
		vertices.AddArray(new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
		uv.AddArray(new Vector2[] { Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero });
		triangles.AddArray(new int[] { 0 + start, 1 + start, 2 + start, 2 + start, 3 + start, 0 + start });
	}
	
	/// <summary>
	/// Sets the quad as a rectangle on the y = 0 plane, with corners ordered (-x,-z), (-x,+z),
	/// (+x,+z), (+x,-z), then picks its UVs by rotation. The mesh arrays are read and written back
	/// whole, because Mesh returns copies.
	/// </summary>
	private void ChangePolygon(int index, float x, float z, float halfX, float halfZ, Direction rotation)
	{
		Vector3[] vertices = _meshFilter.mesh.vertices;
		vertices[index * 4] = new Vector3(x - halfX, 0, z - halfZ);
		vertices[index * 4 + 1] = new Vector3(x - halfX, 0, z + halfZ);
		vertices[index * 4 + 2] = new Vector3(x + halfX, 0, z + halfZ);
		vertices[index * 4 + 3] = new Vector3(x + halfX, 0, z - halfZ);
		_meshFilter.mesh.vertices = vertices;
		
		Vector2[] uv = _meshFilter.mesh.uv;
		if (rotation == Direction.RIGHT || rotation == Direction.BACKWARD || 
			rotation == Direction.LEFT || rotation == Direction.FORWARD)
		{
			// A straight piece takes one 20-pixel column, 20/276 ≈ 0.072 of U. V grows with length
			// over width: halfX 0.15 and halfZ 0.6 give 0.6*(20/72)/0.15 ≈ 1.11.
			float uvWidth = image1Width / imageWidth;
			float smallUvWidth = image1Width / imageHeight;
			
			if (rotation == Direction.FORWARD)
			{
				uv[index * 4] = new Vector2(0, halfZ * smallUvWidth / halfX);
				uv[index * 4 + 1] = new Vector2(0, 0);
				uv[index * 4 + 2] = new Vector2(uvWidth, 0);
				uv[index * 4 + 3] = new Vector2(uvWidth, halfZ * smallUvWidth / halfX);
			}
			else if (rotation == Direction.RIGHT)
			{
				uv[index * 4] = new Vector2(0, 0);
				uv[index * 4 + 1] = new Vector2(uvWidth, 0);
				uv[index * 4 + 2] = new Vector2(uvWidth, halfX * smallUvWidth / halfZ);
				uv[index * 4 + 3] = new Vector2(0, halfX * smallUvWidth / halfZ);
			}
			else if (rotation == Direction.BACKWARD)
			{
				uv[index * 4] = new Vector2(uvWidth, 0);
				uv[index * 4 + 1] = new Vector2(uvWidth, halfZ * smallUvWidth / halfX);
				uv[index * 4 + 2] = new Vector2(0, halfZ * smallUvWidth / halfX);
				uv[index * 4 + 3] = new Vector2(0, 0);
			}
			else if (rotation == Direction.LEFT)
			{
				uv[index * 4] = new Vector2(uvWidth, halfX * smallUvWidth / halfZ);
				uv[index * 4 + 1] = new Vector2(0, halfX * smallUvWidth / halfZ);
				uv[index * 4 + 2] = new Vector2(0, 0);
				uv[index * 4 + 3] = new Vector2(uvWidth, 0);
			}
			
			// RIGHT and LEFT runs are long along x, so their V range uses halfX/halfZ instead.
			BleedCompensation(index, uv, 0, uvWidth, 0, (rotation == Direction.RIGHT || rotation == Direction.LEFT ? halfX : halfZ) * smallUvWidth / (rotation == Direction.RIGHT || rotation == Direction.LEFT ? halfZ : halfX));
		}
		else
		{
			// Corners read the 72-pixel cell after the three straight frames: U runs from 60/276 ≈
			// 0.217 to 132/276 ≈ 0.478, with full V. The eight cases only mirror or swap these
			// corners.
			float uvStart = image1Width * 3 / imageWidth;
			float uvEnd = (image1Width * 3 + image2Width) / imageWidth;
			if (rotation == Direction.BACKWARD_RIGHT)
			{
				uv[index * 4] = new Vector2(uvStart, 0);
				uv[index * 4 + 1] = new Vector2(uvStart, 1);
				uv[index * 4 + 2] = new Vector2(uvEnd, 1);
				uv[index * 4 + 3] = new Vector2(uvEnd, 0);
			}
			else if (rotation == Direction.BACKWARD_LEFT)
			{
				uv[index * 4] = new Vector2(uvEnd, 0);
				uv[index * 4 + 1] = new Vector2(uvEnd, 1);
				uv[index * 4 + 2] = new Vector2(uvStart, 1);
				uv[index * 4 + 3] = new Vector2(uvStart, 0);
			}
			else if (rotation == Direction.FORWARD_RIGHT)
			{
				uv[index * 4] = new Vector2(uvStart, 1);
				uv[index * 4 + 1] = new Vector2(uvStart, 0);
				uv[index * 4 + 2] = new Vector2(uvEnd, 0);
				uv[index * 4 + 3] = new Vector2(uvEnd, 1);
			}
			else if (rotation == Direction.FORWARD_LEFT)
			{
				uv[index * 4] = new Vector2(uvEnd, 1);
				uv[index * 4 + 1] = new Vector2(uvEnd, 0);
				uv[index * 4 + 2] = new Vector2(uvStart, 0);
				uv[index * 4 + 3] = new Vector2(uvStart, 1);
			}
			else if (rotation == Direction.RIGHT_BACKWARD)
			{
				uv[index * 4] = new Vector2(uvStart, 0);
				uv[index * 4 + 1] = new Vector2(uvEnd, 0);
				uv[index * 4 + 2] = new Vector2(uvEnd, 1);
				uv[index * 4 + 3] = new Vector2(uvStart, 1);
			}
			else if (rotation == Direction.LEFT_BACKWARD)
			{
				uv[index * 4] = new Vector2(uvStart, 1);
				uv[index * 4 + 1] = new Vector2(uvEnd, 1);
				uv[index * 4 + 2] = new Vector2(uvEnd, 0);
				uv[index * 4 + 3] = new Vector2(uvStart, 0);
			}
			else if (rotation == Direction.RIGHT_FORWARD)
			{
				uv[index * 4] = new Vector2(uvEnd, 0);
				uv[index * 4 + 1] = new Vector2(uvStart, 0);
				uv[index * 4 + 2] = new Vector2(uvStart, 1);
				uv[index * 4 + 3] = new Vector2(uvEnd, 1);
			}
			else if (rotation == Direction.LEFT_FORWARD)
			{
				uv[index * 4] = new Vector2(uvEnd, 1);
				uv[index * 4 + 1] = new Vector2(uvStart, 1);
				uv[index * 4 + 2] = new Vector2(uvStart, 0);
				uv[index * 4 + 3] = new Vector2(uvEnd, 0);
			}
			
			BleedCompensation(index, uv, uvStart, uvEnd, 0, 1);
		}
		_meshFilter.mesh.uv = uv;
	}
	
	/// <summary>
	/// Pulls each UV of the quad inward by a thousandth of the range: a coordinate equal to the
	/// minimum moves up, and any other moves down. For example, U 0..0.072 shifts by about 0.00007.
	/// The exact comparison works because the values were just written as the bounds.
	/// </summary>
	private void BleedCompensation(int index, Vector2[] uv, float minX, float maxX, float minY, float maxY)
	{
		for (int i = 0; i < 4; i++)
		{
			uv[index * 4 + i].x += (maxX - minX) * (uv[index * 4 + i].x == minX ? 1 : -1) / 1000;
			uv[index * 4 + i].y += (maxY - minY) * (uv[index * 4 + i].y == minY ? 1 : -1) / 1000;
		}
	}
	
	/// <summary>
	/// Shifts U by the frame change times the frame width: even indices are straight runs (20/276
	/// per frame) and odd indices are corners (72/276). Wrapping from frame 2 to 0 shifts back by
	/// two widths.
	/// </summary>
	private void AnimateUI(int index)
	{
		Vector2[] uv = _meshFilter.mesh.uv;
		
		float diff = (-_oldFrame + _frame) * (index % 2 == 0 ? image1Width : image2Width) / imageWidth;
		
		uv[index * 4].x += diff;
		uv[index * 4 + 1].x += diff;
		uv[index * 4 + 2].x += diff;
		uv[index * 4 + 3].x += diff;
		
		_meshFilter.mesh.uv = uv;
	}
}
