// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset without samples; its length is what the host gives it.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
	}
}
