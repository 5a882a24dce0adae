// Stand-in for UnityEngine.Input (Unity engine): reads the input state that the host sets for one frame; no device is read.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<KeyCode, int> _keysUp = new Dictionary<KeyCode, int>();
		static Touch[] _touches = new Touch[0];
		static int _touchesFrame = -1;

		public static bool multiTouchEnabled = true;

		public static Touch[] touches { get { return _touchesFrame == EngineHost.frame ? (Touch[])_touches.Clone() : new Touch[0]; } }
		public static int touchCount { get { return _touchesFrame == EngineHost.frame ? _touches.Length : 0; } }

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
			_touchesFrame = -1;
		}

		// Host side: these fingers are on the screen in the next frame that runs (or in the running one).
		public static void SetTouches(params Touch[] touches)
		{
			_touches = touches ?? new Touch[0];
			_touchesFrame = EngineHost.frame;
		}
	}
}
