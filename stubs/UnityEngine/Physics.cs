// Stand-in for UnityEngine.Physics (Unity engine): there is no physics simulation, so rays hit nothing.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			return new RaycastHit[0];
		}
	}
}
