// Stand-in for UnityEngine.Collider (Unity engine): a shape for physics; there is no physics here.
namespace UnityEngine
{
	public class Collider : Component
	{
	}
}
