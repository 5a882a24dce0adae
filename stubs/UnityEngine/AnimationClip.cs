// Stand-in for UnityEngine.AnimationClip (Unity engine): a blank clip of a fixed length that keeps its events.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		const float PlaceholderLength = 1f;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		internal AnimationClip(string name)
		{
			this.name = name;
		}

		public float length { get { return PlaceholderLength; } }

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}
}
