// Stand-in for UnityEngine.AnimationEvent (Unity engine): a message a clip sends to its GameObject at a time.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
	}
}
