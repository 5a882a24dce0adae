// Stand-in for UnityEngine.Screen (Unity engine): the size of a phone screen; the host may set another.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static float dpi = 326f;
	}
}
