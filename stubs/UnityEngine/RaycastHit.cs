// Stand-in for UnityEngine.RaycastHit (Unity engine): what a ray hit; there is no physics here, so no hit is ever made.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}
}
