// Stand-in for UnityEngine.Renderer (Unity engine): holds materials and render settings; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		bool _instanced;

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public int lightmapIndex = -1;
		public Vector4 lightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f);

		public Material[] sharedMaterials
		{
			get { return (Material[])_shared.Clone(); }
			set
			{
				_shared = value == null ? new Material[0] : (Material[])value.Clone();
				_instanced = false;
			}
		}

		public Material sharedMaterial
		{
			get { return _shared.Length > 0 ? _shared[0] : null; }
			set
			{
				if (_shared.Length == 0)
					_shared = new Material[1];
				_shared[0] = value;
				_instanced = false;
			}
		}

		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					Material[] instances = _shared.Length == 0 ? new Material[] { new Material(Shader.Find("Diffuse")) } : new Material[_shared.Length];
					for (int i = 0; i < _shared.Length; i++)
					{
						if (_shared[i] == null)
							continue;
						instances[i] = new Material(_shared[i]);
						instances[i].name = _shared[i].name + " (Instance)";
					}
					_shared = instances;
					_instanced = true;
				}
				return (Material[])_shared.Clone();
			}
			set
			{
				sharedMaterials = value;
				_instanced = true;
			}
		}

		public Material material
		{
			get { return materials[0]; }
			set
			{
				sharedMaterial = value;
				_instanced = true;
			}
		}

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
}
