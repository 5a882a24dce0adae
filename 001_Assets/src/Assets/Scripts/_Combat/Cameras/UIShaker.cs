using UnityEngine;

public class UIShaker : MonoBehaviour
{
	public float duration = 0.4f;
	public float amplitude = 0.5f;

	private Vector3 _awakePosition;
	private float _timeLeft = 0f;

	private void Awake()
	{
		UpdateAwakePosition();
	}

	public void UpdateAwakePosition()
	{
		_awakePosition = transform.localPosition;
	}

	public void Run()
	{
		_timeLeft = duration;
	}

	private void LateUpdate()
	{
		if (_timeLeft <= 0f)
		{
			return;
		}
		_timeLeft -= Time.deltaTime;
		float power = _timeLeft > 0f ? amplitude * _timeLeft / duration : 0f;
		transform.localPosition = _awakePosition + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
	}
}
