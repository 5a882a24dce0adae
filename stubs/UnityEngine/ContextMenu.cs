// Stand-in for UnityEngine.ContextMenu (Unity engine): an inspector menu item; no meaning at run time.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class ContextMenu : System.Attribute
	{
		public ContextMenu(string itemName)
		{
		}
	}
}
