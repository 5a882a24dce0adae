// Stand-in for UnityEngine.Texture (Unity engine): the base of textures; it draws nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
	}
}
