/*
 * Animates a two-layer progress bar as experience points fill toward a level requirement.
 * StartAnimation sets the current and pending XP and draws the bar. It also starts a coroutine
 * that plays the fill sound once scene loading or fade-in ends and time is unpaused. The caller
 * then calls UpdateAnimation each frame to move pending XP into the current value, with a spark
 * effect following the fill edge. WasFilled and WasFinished tell a full bar apart from pending XP
 * that has run out.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class AnimatedXPBar : MonoHelper
{
	#region Constant Properties
	
	/// <summary>
	/// Fraction of requiredXP moved per second, so an empty bar fills in about 1.1 seconds.
	/// </summary>
	private const float FILLING_SPEED = 0.9f;

	#endregion
	
	#region Variable Fields
	
	public SlicedProgressBar bar;

	#endregion
	
	#region Private Fields
	
	private GameObject _fx;
	private float _curXP;
	private float _xpAdd;
	private float _requiredXP;	

	#endregion
	
	public void StartAnimation(float oldXP, float xpAdd, float requiredXP, bool lastLevel)
	{
		_requiredXP = requiredXP;
		// On the last level the bar shows full with nothing to add, so WasFinished is true at
		// once.
		if (lastLevel)
		{
			_xpAdd = 0;
			_curXP = _requiredXP;				
		}
		else
		{
			_curXP = oldXP;
			_xpAdd = xpAdd;
		}

		StartCoroutine(PlaySoundAfterFade());

		UpdateProgressBar();
	}

	private IEnumerator PlaySoundAfterFade()
	{
		while (GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn() || Time.timeScale == 0)
		{
			yield return new WaitForEndOfFrame();
		}
		AudioManager.Play("SoundBarProgress");
	}

	private void UpdateProgressBar()
	{
		// Layer 0 shows the target (current plus pending) and layer 1 the current fill; the gap
		// between them is the XP still to animate.
		bar.SetBarProgress(0, _curXP + _xpAdd, _requiredXP);
		bar.SetBarProgress(1, _curXP, _requiredXP);
	}

	public void UpdateAnimation()
	{	
		if (!_fx)
		{
			_fx = CreatePrefab("FX/Sparks/FxSparks", bar.transform);
		}
		
		// Example: requiredXP 100 and deltaTime 0.02 give a step of 1.8. The step is capped by the
		// pending XP and by the room left to the requirement, so _curXP never passes _requiredXP.
		float step = Time.deltaTime * FILLING_SPEED * _requiredXP;
		if (step > _xpAdd)
		{
			step = _xpAdd;
		}
		if (_curXP + step > _requiredXP)
		{
			step = _requiredXP - _curXP;
		}
		
		_xpAdd -= step;
		_curXP += step;

		UpdateProgressBar();

		// Offset fx to fit green/blue border
		float xOffset = bar.width * (_curXP / _requiredXP - 0.5f);
		// Maps a fill ratio of 0..1 to -width/2..+width/2 around the bar centre, e.g. width 200 at
		// 25% gives -50.
		_fx.transform.localPosition = new Vector3(xOffset, 0, 0);
		if (WasFinished() && _fx != null)
		{
			Destroy(_fx, 0.1f);
		}
	}
	
	public bool WasFilled()
	{
		return Mathf.Approximately(_curXP, _requiredXP);
	}
	
	public bool WasFinished()
	{
		return Mathf.Approximately(_xpAdd, 0);
	}
}
