// Stand-in for UnityEngine.RuntimePlatform (Unity engine).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}
}
