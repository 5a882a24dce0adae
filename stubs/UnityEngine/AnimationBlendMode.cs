// Stand-in for UnityEngine.AnimationBlendMode (Unity engine): how a clip mixes with others.
namespace UnityEngine
{
	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}
}
