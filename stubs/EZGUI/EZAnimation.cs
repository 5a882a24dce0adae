// Stand-in for EZ GUI's EZAnimation (EZ GUI): its easing functions (time, start, change, duration).
using UnityEngine;

public static class EZAnimation
{
	public static float quarticIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t * t + b;
	}

	public static float quinticIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t * t * t + b;
	}

	public static float sinusIn(float t, float b, float c, float d)
	{
		return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
	}
}
