// Stand-in for UnityEngine.WrapMode (Unity engine): what a clip does at its end.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}
}
