// Stand-in for UnityEngine.Texture (Unity engine): the base of textures; it draws nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}
}
