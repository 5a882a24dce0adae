// Stand-in for UnityEngine.Light (Unity engine): lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}
}
