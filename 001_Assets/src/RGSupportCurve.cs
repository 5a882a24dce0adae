/*
 * Draws a U-shaped path through a LineRenderer between two followed transforms, flat at height
 * 0.1. SetTransforms stores the transforms, scene ids and side, and builds the path at once.
 * Update rebuilds it only after either transform moves. The path runs out along one axis, turns a
 * quarter circle, crosses a straight stretch, turns a second quarter circle and comes back along
 * the axis.
 */
using UnityEngine;

public class RGSupportCurve : MonoBehaviour
{
	public LineRenderer line;
	public float halfWidth = 0.15f;
	public float frameDelay = 0.3f;
	
	private MeshFilter _meshFilter;
	private Transform _transform;
	private Transform _transform1;
	private Transform _transform2;
	
	private Vector3 _position1;
	private Vector3 _position2;
	private Vector3 _middle;
	
	private float _zOffset;
	
	private int _sceneId1;
	private int _sceneId2;
	
	private int _sceneSide;
	
	private int _vertexCount;
	
	void Awake()
	{
		_vertexCount = 0;
	}
	
	public void SetTransforms(Transform transform1, Transform transform2, int sceneId1, int sceneId2, int sceneSide)
	{
		_transform1 = transform1;
		_transform2 = transform2;
		_position1 = _transform1.position;
		_position2 = _transform2.position;
		_sceneId1 = sceneId1;
		_sceneId2 = sceneId2;
		_sceneSide = sceneSide;
		
		SetPositions(_position1, _position2);
	}
	
	private void SetPositions(Vector3 pos1, Vector3 pos2)
	{
		// The enemy side mirrors both axes, so the U opens the other way.
		float coef = _sceneSide == CombatSpawner.enemySide ? -1f : 1f;
		float degreeCornerRadius = 0.75f;
		
		pos1.y = 0.1f;
		pos2.y = 0.1f;
		float segmentLength = 0.2f;
		int sceneIdDifference = Mathf.Abs(_sceneId1 - _sceneId2);
		Vector3 xDir = new Vector3(1f, 0f, -0.15f) * coef;
		// zDir is xDir turned a quarter turn in the XZ plane, and the sign of the id difference
		// picks which way it points; Unity's Mathf.Sign treats equal ids as positive.
		Vector3 zDir = new Vector3(xDir.z, 0f, -xDir.x) * Mathf.Sign(_sceneId1 - _sceneId2) * coef;
		float distanceZ = Mathf.Abs(Vector3.Dot(pos2 - pos1, zDir));
		float xCoord1 = Vector3.Dot(pos1, xDir);
		float xCoord2 = Vector3.Dot(pos2, xDir);
		float xDistance = xCoord2 - xCoord1;
		
		int degreeSegments = 6;
		// Both arms get more steps as the ids grow apart, and the arm matching the sign of
		// xDistance also absorbs the gap along xDir; for ids 3 and 1 with xDistance 0.6, back gets
		// 5 and front gets 5 + 3 = 8.
		int frontLineSegments = 1 + Mathf.RoundToInt(sceneIdDifference * 2f);
		int backLineSegments = 1 + Mathf.RoundToInt(sceneIdDifference * 2f);
		
		if(xDistance > 0)
		{
			frontLineSegments += Mathf.RoundToInt(Mathf.Abs(xDistance)/segmentLength);
		}
		else
		{
			backLineSegments += Mathf.RoundToInt(Mathf.Abs(xDistance)/segmentLength);
		}
		
		// The straight middle leaves room for two corner radii (1.5 in total), and the clamp keeps
		// it at zero when the points are closer; for distanceZ 2.3 it gets (2.3 - 1.5) / 0.2 = 4
		// steps.
		int zLineSegments = Mathf.Clamp(
			Mathf.RoundToInt((distanceZ - degreeCornerRadius * 2f)/segmentLength),
				0, int.MaxValue);
		
		// One start vertex plus one per step; with the numbers above, 12 + 8 + 5 + 4 + 1 = 30.
		int vertexCount = degreeSegments * 2 + frontLineSegments + backLineSegments +
			zLineSegments + 1;
		
		// The LineRenderer is resized only when the count changes.
		if(_vertexCount != vertexCount)
		{
			_vertexCount = vertexCount;
			line.SetVertexCount(_vertexCount);
		}
		
		int vertexIdx = 0;
		
		Vector3 posOffset = pos2 + xDir * 0.5f;
		
		Vector3 curPos;
		
		curPos = posOffset;
		line.SetPosition(vertexIdx++, curPos);
		
		//Back line
		for(int i = 1; i <= backLineSegments; ++i)
		{
			float x = i * segmentLength;
			curPos = posOffset + xDir * x;
			line.SetPosition(vertexIdx++, curPos);
		}
		
		// Each part starts where the previous one ended, so the path stays connected.
		posOffset = curPos;
		
		for(int i = 1; i <= degreeSegments; ++i)
		{
			float x = (float)i/(float)degreeSegments*Mathf.PI*0.5f;
			float dx = Mathf.Sin(x) * degreeCornerRadius;
			float dz = (1f - Mathf.Cos(x)) * degreeCornerRadius;
			curPos = posOffset + xDir * dx + zDir * dz;
			line.SetPosition(vertexIdx++, curPos);
		}
		
		posOffset = curPos;
		
		//Z-line
		for(int i = 1; i <= zLineSegments; ++i)
		{
			float lz = i * segmentLength;
			curPos = posOffset + zDir * lz;
			line.SetPosition(vertexIdx++, curPos);
		}
		
		posOffset = curPos;
		
		for(int i = 1; i <= degreeSegments; ++i)
		{
			float z = (float)i/(float)degreeSegments*Mathf.PI*0.5f;
			float dx = -(1f - Mathf.Cos(z)) * degreeCornerRadius;
			float dz = Mathf.Sin(z) * degreeCornerRadius;
			curPos = posOffset + xDir * dx + zDir * dz;
			line.SetPosition(vertexIdx++, curPos);
		}
		
		posOffset = curPos;
		
		//Front line
		for(int i = 1; i <= frontLineSegments; ++i)
		{
			float x = -i * segmentLength;
			curPos = posOffset + xDir * x;
			line.SetPosition(vertexIdx++, curPos);
		}
		
		// The texture repeats once per vertex along the line.
		line.material.mainTextureScale = new Vector2(vertexCount, 1f);
	}
	
	void Update()
	{
		if(_transform1 == null || _transform2 == null)
			return;
		
		if(_position1 != _transform1.position || _position2 != _transform2.position)
		{
			_position1 = _transform1.position;
			_position2 = _transform2.position;
			SetPositions(_position1, _position2);
		}
	}
}
