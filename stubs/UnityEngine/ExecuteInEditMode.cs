// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): an editor marker; no meaning at run time.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute
	{
	}
}
