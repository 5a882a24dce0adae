// Stand-in for UnityEngine.Animation (Unity engine): plays blank placeholder clips of a fixed length in game time (a clip
// asked for by a name it lacks is made on the spot), sends the clips' events, moves nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;
		bool _clipSet;

		public AnimationClip clip
		{
			get
			{
				if (!_clipSet)
				{
					_clipSet = true;
					_clip = GetClip(gameObject.name);
				}
				return _clip;
			}
			set
			{
				_clipSet = true;
				_clip = value;
			}
		}

		public AnimationState this[string name] { get { return State(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states)
				{
					if (s.playing)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.playing;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			return Play(animation, AnimationPlayMode.Stop);
		}

		public bool Play(string animation, AnimationPlayMode mode)
		{
			AnimationState state = State(animation);
			if (mode != AnimationPlayMode.Mix)
			{
				foreach (AnimationState s in _states)
				{
					if (s != state && s.layer == state.layer)
						s.Stop();
				}
			}
			state.playing = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in _states)
				s.Stop();
		}

		public void Sample()
		{
		}

		public AnimationClip GetClip(string name)
		{
			return State(name).clip;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			_states.Add(new AnimationState(this, clip ?? new AnimationClip(newName), newName));
		}

		public void RemoveClip(string clipName)
		{
			_states.RemoveAll(s => s.name == clipName);
		}

		public int GetClipCount()
		{
			return _states.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in _states)
			{
				if (s.name == name)
					return s;
			}
			return null;
		}

		AnimationState State(string name)
		{
			AnimationState state = Find(name);
			if (state == null)
			{
				state = new AnimationState(this, new AnimationClip(name), name);
				_states.Add(state);
			}
			return state;
		}

		internal void Tick(float deltaTime)
		{
			foreach (AnimationState s in _states.ToArray())
			{
				if (s.playing)
					s.Advance(deltaTime);
			}
		}
	}
}
