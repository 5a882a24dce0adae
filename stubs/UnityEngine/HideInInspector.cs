// Stand-in for UnityEngine.HideInInspector (Unity engine): an editor marker; no meaning at run time.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class HideInInspector : System.Attribute
	{
	}
}
