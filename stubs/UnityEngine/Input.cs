// Stand-in for UnityEngine.Input (Unity engine): the keys the host presses, for one frame; no device is read, so no finger
// touches the screen (the host taps controls through EZ GUI).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<KeyCode, int> _keysUp = new Dictionary<KeyCode, int>();

		public static bool multiTouchEnabled = true;

		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKeyUp(KeyCode key)
		{
			int frame;
			return _keysUp.TryGetValue(key, out frame) && frame == EngineHost.frame;
		}

		// Host side: the key goes down and up in the next frame that runs (or in the running one).
		public static void PressKey(KeyCode key)
		{
			_keysUp[key] = EngineHost.frame;
		}

		internal static void Reset()
		{
			_keysUp.Clear();
		}
	}
}
