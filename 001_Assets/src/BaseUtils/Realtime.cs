/*
 * Measures frame time from realtimeSinceStartup, so deltaTime ignores Time.timeScale. Each Update
 * stores the gap since the previous Update or Reset.
 */
using UnityEngine;

public class Realtime : MonoBehaviour
{
	float _prevUpdateTime;
	float _deltaTime;

	public float deltaTime
	{
		get { return _deltaTime; }
	}

	public float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public void Reset()
	{
		_prevUpdateTime = Time.realtimeSinceStartup;
	}

	void Awake()
	{
		Reset();
	}

	void Update()
	{
		_deltaTime = Time.realtimeSinceStartup - _prevUpdateTime;
		Reset();
	}
}
