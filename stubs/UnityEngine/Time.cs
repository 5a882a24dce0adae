// Stand-in for UnityEngine.Time (Unity engine): game time advanced by the host's fixed step per frame, scaled by timeScale; no wall clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		static double _real;
		static float _timeScale = 1f;
		static float _fixedDeltaTime = 0.02f;

		public static float time { get { return (float)now; } }

		public static float deltaTime { get { return EngineHost.FrameStep * _timeScale; } }

		public static float smoothDeltaTime { get { return deltaTime; } }

		public static float realtimeSinceStartup { get { return (float)_real; } }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return _fixedDeltaTime; }
			set { _fixedDeltaTime = value; }
		}

		internal static void Advance(float step)
		{
			now += step * _timeScale;
			_real += step;
		}

		internal static void Reset()
		{
			now = 0;
			_real = 0;
			_timeScale = 1f;
			_fixedDeltaTime = 0.02f;
		}
	}
}
