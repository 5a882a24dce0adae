// Stand-in for UnityEngine.SystemLanguage (Unity engine).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English
	}
}
