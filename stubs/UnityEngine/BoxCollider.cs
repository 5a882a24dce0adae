// Stand-in for UnityEngine.BoxCollider (Unity engine): a box shape by centre and size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
