// Stand-in for UnityEngine.MeshCollider (Unity engine): a mesh shape.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
	}
}
