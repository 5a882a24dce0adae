/*
 * Forwards flash, explosion and camera-shake calls to the gangster visual, weapon visual and main
 * camera. Init supplies the visuals and the model controller that ShowFlash checks.
 */
using System;

using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
	AnimationModelController _modelController;
	protected WeaponVisual _weaponVisual;
	protected GangsterVisual _gangsterVisual;
	private string[] _splittedParameters;
	
	public void Init(GangsterVisual gangsterVisual, WeaponVisual weaponVisual, AnimationModelController modelController)
	{
		_gangsterVisual = gangsterVisual;
		_weaponVisual = weaponVisual;
		_modelController = modelController;
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Parameters are separated by spaces: a "true" or "false" flag, then an optional animation
	/// name. With a name, the flash fires only while that animation is current.
	/// </summary>
	public void ShowFlash(string parameters)
	{
		_splittedParameters = parameters.Split(new Char [] { ' ' });
		if (_gangsterVisual != null)
		{
			if (_splittedParameters.Length < 2 || _modelController.CurAnimationName == _splittedParameters[1])
			{
				_gangsterVisual.OnShowFlash(Boolean.Parse(_splittedParameters[0]));
			}
		}
	}
	
	public void Explosion()
	{
		if (_weaponVisual)
		{
			_weaponVisual.OnFinishThrow(true);
		}
	}
	
	public void ShakeCamera()
	{
		Camera.main.GetComponent<CombatCamera>().Shake();
	}
}
