// Stand-in for UnityEngine.AudioSource (Unity engine): plays nothing; it counts as playing for the clip's length, or until stopped when it loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool _playing;
		float _endTime;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying { get { return _playing && (loop || Time.realtimeSinceStartup < _endTime); } }

		public void Play()
		{
			_playing = clip != null;
			_endTime = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
		}

		public void Stop()
		{
			_playing = false;
		}
	}
}
