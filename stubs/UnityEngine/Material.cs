// Stand-in for UnityEngine.Material (Unity engine): a shader and named properties; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Shader shader;

		Material() : this((Shader)null)
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureScale
		{
			get { return Get("_MainTex_Scale", new Vector2(1f, 1f)); }
			set { _properties["_MainTex_Scale"] = value; }
		}

		T Get<T>(string propertyName, T missing)
		{
			object value;
			return _properties.TryGetValue(propertyName, out value) && value is T ? (T)value : missing;
		}

		public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }

		public Color GetColor(string propertyName) { return Get(propertyName, Color.clear); }
		public void SetColor(string propertyName, Color color) { _properties[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTexture(string propertyName, Texture texture) { _properties[propertyName] = texture; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			foreach (KeyValuePair<string, object> property in mat._properties)
				_properties[property.Key] = property.Value;
		}
	}
}
