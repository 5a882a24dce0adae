// Stand-in for UnityEngine.RaycastHit (Unity engine): what a ray hit: a point on a box collider's bounds.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}
}
