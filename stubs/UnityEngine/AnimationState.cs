// Stand-in for UnityEngine.AnimationState (Unity engine): the play state of one clip in an Animation.
using System;

namespace UnityEngine
{
	[Serializable]
	public sealed class AnimationState
	{
		Animation _animation;
		AnimationClip _clip;
		string _name;
		internal bool playing;

		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			_animation = animation;
			_clip = clip;
			_name = name;
		}

		public string name { get { return _name; } }

		internal AnimationClip clip { get { return _clip; } }

		public float length { get { return _clip.length; } }

		public float normalizedTime
		{
			get { return time / _clip.length; }
			set { time = value * _clip.length; }
		}

		internal void Stop()
		{
			playing = false;
			time = 0f;
		}

		internal void Advance(float deltaTime)
		{
			float from = time;
			time += deltaTime * speed;
			foreach (AnimationEvent e in _clip.events.ToArray())
			{
				if (e.time > from && e.time <= time || e.time == 0f && from == 0f)
					_animation.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
			}
			if (time < _clip.length || wrapMode == WrapMode.ClampForever)
				return;
			if (wrapMode == WrapMode.Loop)
				time %= _clip.length;
			else
				Stop();
		}

		public static implicit operator bool(AnimationState state)
		{
			return !ReferenceEquals(state, null);
		}
	}
}
