// Stand-in for UnityEngine.Shader (Unity engine): a shader by name; it draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				_shaders[name] = shader;
			}
			return shader;
		}
	}
}
