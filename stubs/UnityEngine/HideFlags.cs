// Stand-in for UnityEngine.HideFlags (Unity engine).
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		HideAndDontSave = 13
	}
}
