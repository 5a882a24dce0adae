// Stand-in for UnityEngine.AnimationPlayMode (Unity engine): whether playing a clip stops the others.
namespace UnityEngine
{
	public enum AnimationPlayMode
	{
		Stop = 0,
		Mix = 2
	}
}
