// Stand-in for UnityEngine.TextureFormat (Unity engine).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}
}
