// Stand-in for UnityEngine.AddComponentMenu (Unity engine): an editor menu path; no meaning at run time.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
