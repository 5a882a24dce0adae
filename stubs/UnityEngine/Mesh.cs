// Stand-in for UnityEngine.Mesh (Unity engine): vertex and index data that is kept and computed on; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		List<int[]> _subMeshes = new List<int[]> { new int[0] };

		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		BoneWeight[] _boneWeights = new BoneWeight[0];
		Matrix4x4[] _bindposes = new Matrix4x4[0];

		public Bounds bounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(_tangents); } set { _tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Vector2[] uv1 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(_boneWeights); } set { _boneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(_bindposes); } set { _bindposes = Copy(value); } }

		public int vertexCount { get { return _vertices.Length; } }

		public int subMeshCount
		{
			get { return _subMeshes.Count; }
			set
			{
				while (_subMeshes.Count > value)
					_subMeshes.RemoveAt(_subMeshes.Count - 1);
				while (_subMeshes.Count < value)
					_subMeshes.Add(new int[0]);
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] t in _subMeshes)
					all.AddRange(t);
				return all.ToArray();
			}
			set
			{
				_subMeshes = new List<int[]> { (int[])value.Clone() };
			}
		}

		public int[] GetTriangles(int submesh) { return (int[])_subMeshes[submesh].Clone(); }

		public void SetTriangles(int[] triangles, int submesh) { _subMeshes[submesh] = (int[])triangles.Clone(); }

		public int[] GetTriangleStrip(int submesh) { return new int[0]; }

		public void SetTriangleStrip(int[] triangles, int submesh)
		{
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			Vector3[] v = _vertices;
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			_normals = n;
		}

		public void Optimize()
		{
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_tangents = new Vector4[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_boneWeights = new BoneWeight[0];
			_subMeshes = new List<int[]> { new int[0] };
		}
	}
}
