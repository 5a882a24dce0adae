/*
 * Speeds up the game by multiplying Time.timeScale by a boost factor on top of whatever scale
 * other code sets, keeping fixedDeltaTime at 0.02 times the scale. The static timeScale property
 * reports the scale without the boost.
 */
using UnityEngine;

public class TimeBooster : MonoBehaviour
{
	private const float DEFAULT_FIXED_DELTA_TIME = 0.02f;

	private static TimeBooster _instance;

	private float _timeScale = 1f;

	private float _oldTimeScale = -1f;

	private float _futureTimeScale = -1f;

	public static TimeBooster instance
	{
		get
		{
			if (TimeBooster._instance == null && GameManager.instance != null)
			{
				TimeBooster._instance = GameManager.instance.gameObject.AddComponent<TimeBooster>();
			}
			return TimeBooster._instance;
		}
	}

	public static float timeScale
	{
		get
		{
			if (TimeBooster._instance && Time.timeScale == TimeBooster._instance._oldTimeScale)
			{
				return Time.timeScale / TimeBooster._instance._timeScale;
			}
			return Time.timeScale;
		}
	}

	private void LateUpdate()
	{
		// Reapplies the boost whenever the scale differs from the value last written here; a scale
		// of 0 is recorded but left unchanged.
		if (this._timeScale != 1f && Time.timeScale != this._oldTimeScale)
		{
			if (Time.timeScale != 0f)
			{
				Time.timeScale *= this._timeScale;
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
			}
			this._oldTimeScale = Time.timeScale;
		}
		// A pending SetTimeScale first removes the current boost; the new factor is applied on the
		// next LateUpdate.
		if (this._futureTimeScale != -1f)
		{
			Time.timeScale /= this._timeScale;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			this._oldTimeScale = -1f;
			this._timeScale = this._futureTimeScale;
			this._futureTimeScale = -1f;
		}
	}

	public void SetTimeScale(float timeScale)
	{
		this._futureTimeScale = timeScale;
	}

	public void OnDestroy()
	{
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
}
