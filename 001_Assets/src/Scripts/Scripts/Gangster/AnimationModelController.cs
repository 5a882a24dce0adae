/*
 * Drives a model's legacy Animation component. It builds clip names from a base name plus the
 * current weapon suffix, then plays or cross-fades those clips at a shared speed scale and tells
 * the weapon visual about each clip change. A subclass sets _model and calls InitAnimationList,
 * which attaches AnimatedObject and caches the Animation. SetListeners must come after that,
 * because it fetches that AnimatedObject. PlayAnimation records the current clip name, which
 * Update, OnChangeAnimationSpeed and the interruption check all read.
 */
using System;
using UnityEngine;

public class AnimationModelController : MonoBehaviour
{
	protected GameObject _model;
	public string[] testNames;
	public string testAnimationName = "idle_pistol";
	public float crossFadeDelay = 0.4f;
	private WeaponVisual _weaponVisual;
	private GangsterVisual _gangsterVisual;
	private string _weaponAnimationName = "pistol";
	private string _weaponGroupAnimationName = "light";
	private Animation _anims;
	private string _curAnimationName = string.Empty;

	public string CurAnimationName
	{
		get { return _curAnimationName; }
	}

	private float Speed
	{
		get
		{
			return GetSpeed(_curAnimationName);
		}
	}

	private float GetSpeed(string animationName)
	{
		// Run clips ignore the shared scale. With speed 0.5, a 2 s idle clip lasts 4 s, while a
		// 1.2 s run clip still lasts 1.2 s.
		return IsRunAnimation(animationName) ? 1.0f : speed;
	}

	/// <summary>
	/// Static, so one value scales every controller; a clip that is already playing only picks up a
	/// change through OnChangeAnimationSpeed.
	/// </summary>
	public static float speed = 1.0f;

	public static bool IsThrowAnimation(string animatonName)
	{
		return animatonName.Contains("grenade");
	}

	/// <summary>
	/// These are plain substring tests, so any clip name that contains one of these fragments
	/// counts as a win animation.
	/// </summary>
	public static bool IsWinAnimation(string animatonName)
	{
		return animatonName.Contains("talk")
			|| animatonName.Contains("taunt2")
			|| animatonName.Contains("taunt3")
			|| animatonName.Contains("gang_")
			|| animatonName.Contains("mobs_");
	}

	public static bool IsShootAnimation(string animatonName)
	{
		return animatonName.Contains("shoot_")
			   || animatonName.Contains("sup_");
	}

	/// <summary>
	/// Depends on the weapon set by SetWeaponName; with "dual", any clip name containing "dual"
	/// matches.
	/// </summary>
	public bool IsWeaponAnimation(string animatonName)
	{
		return animatonName.Contains(_weaponAnimationName);
	}

	private static bool IsRunAnimation(string animatonName)
	{
		return animatonName.Contains("run");
	}

	protected virtual void Update()
	{
		if (!_model || !_anims)
		{
			return;
		}

		// The indexer yields null for an unknown name, so nothing plays. Once the Inspector clip
		// is current, the name check stops it from restarting every frame.
		if (_anims[testAnimationName] && _curAnimationName != _anims[testAnimationName].name)
		{
			// play animation from editor
			float dur = 0.0f;
			PlayAnimation(_anims[testAnimationName].name, true, ref dur);
		}
	}

	protected void InitAnimationList()
	{
		if (!_model)
		{
			return;
		}
		// SetListeners later reads this component back from _model.
		_model.AddComponent<AnimatedObject>();
		_anims = _model.GetComponent<Animation>();
		_anims.Stop();
		// testNames is filled by enumerating the clip states, so it lists every clip on the model.
		testNames = new string[_anims.GetClipCount()];
		int i = 0;
		foreach (AnimationState state in _anims)
		{
			testNames[i] = state.name;
			i++;
		}
	}

	public void SetWeaponName(string weaponAnimationName)
	{
		_weaponAnimationName = weaponAnimationName;
		// Any weapon other than pistol or dual falls into the "heavy" group; for example "rifle"
		// gives "heavy".
		_weaponGroupAnimationName = (weaponAnimationName == "pistol" || weaponAnimationName == "dual") ? "light" : "heavy";
	}

	public void SetListeners(GangsterVisual gangsterVisual, WeaponVisual weaponVisual)
	{
		_gangsterVisual = gangsterVisual;
		_weaponVisual = weaponVisual;
		_model.GetComponent<AnimatedObject>().Init(_gangsterVisual, _weaponVisual, this);
	}

	public void PlayGeneratedAnimation(string name, bool longVercion, bool loop, ref float duration)
	{
		PlayAnimation(GenerateAnimation(name, longVercion), loop, ref duration);
	}

	public void PlayGeneratedAnimation(string name, bool loop, ref float duration)
	{
		PlayAnimation(GenerateAnimation(name), loop, ref duration);
	}

	private string GenerateAnimation(string name, bool longVercion)
	{
		if (!_anims)
		{
			return string.Empty;
		}

		// For name "idle" and weapon "pistol", the long form is "idle_pistol" and the short form
		// is "idle_pistol_instant". With no Animation yet the result is empty.
		return string.Format(name + (longVercion ? "_{0}" : "_{0}_instant"), _weaponAnimationName);
	}

	private string GenerateAnimation(string name)
	{
		return string.Format(name + "_{0}", _weaponAnimationName);
	}

	public string GenerateGroupAnimation(string name)
	{
		// For example, "run_cycle" with a light weapon gives "run_cycle_light".
		return string.Format(name + "_{0}", _weaponGroupAnimationName);
	}

	public bool IsPlayingAnimation(string name)
	{
		return _anims.IsPlaying(name);
	}

	public void AddAnimation(string name, ref float duration)
	{
		if (!_anims || !_anims[name])
		{
			return;
		}

		// Re-adding a clip that is already running is ignored, and duration is then left as the
		// caller passed it.
		if (_anims.IsPlaying(name))
		{
			return;
		}

		duration = _anims[name].length / GetSpeed(name);
		_anims[name].time = 0f;
		_anims[name].wrapMode = WrapMode.Once;
		_anims[name].weight = 1f;
		// The clip plays once, additively on layer 1 over the base clip. _curAnimationName is
		// untouched, so no change notification fires.
		_anims[name].blendMode = AnimationBlendMode.Additive;
		_anims[name].layer = 1;
		_anims[name].speed = GetSpeed(name);
		_anims.Play(name);
	}

	public float GetAnimationDuration(string name)
	{
		if (!_anims || !_anims[name])
		{
			return 0f;
		}

		return _anims[name].length / GetSpeed(name);
	}

	public void PlayAnimation(string name, bool loop, ref float duration)
	{
		if (!_anims || !_anims[name])
		{
			return;
		}

		// Duration is in seconds at the speed applied; a missing clip returns early and leaves
		// duration unchanged.
		duration = _anims[name].length / GetSpeed(name);
		// Non-looping clips hold their last frame instead of stopping.
		_anims[name].wrapMode = loop ? WrapMode.Loop : WrapMode.ClampForever;
		_anims[name].time = 0f;
		_anims[name].speed = GetSpeed(name);

		// Replaying the current clip restarts it at once, while a new clip blends in over
		// crossFadeDelay seconds.
		if (_curAnimationName == name)
		{
			_anims.Play(name);
		}
		else
		{
			_anims.CrossFade(name, crossFadeDelay);
		}

		// Must run before _curAnimationName changes, because AnimationWasInterruped measures the
		// outgoing clip.
		OnChangeAnimation(_curAnimationName, name);
		_curAnimationName = name;
	}

	public void OnChangeAnimationSpeed()
	{
		// Requires a clip already played through PlayAnimation; an empty current name finds no
		// state.
		_anims[_curAnimationName].speed = Speed;
	}

	public void OnChangeAnimation(string oldAnimation, string newAnimation)
	{
		// Skipped for the very first clip, when the old name is empty, and when no weapon visual
		// is attached.
		if (_weaponVisual && oldAnimation != string.Empty)
		{
			if (AnimationWasInterruped())
			{
				// we need to hide weapon
				if (IsThrowAnimation(oldAnimation))
				{
					_weaponVisual.OnFinishThrow(!IsWinAnimation(newAnimation));
				}
				if (IsWeaponAnimation(newAnimation))
				{
					_weaponVisual.OnSwitchModel(false);
				}
			}

			// hide flash by default
			_weaponVisual.OnHideFlash();

			// new animation with weapon needs new weapon models
			if (oldAnimation != newAnimation)
			{
				// With the default delay of 0.4, the weapon is re-glued over 0.8 s, twice the
				// cross-fade time.
				_weaponVisual.OnGlueWeapon(crossFadeDelay * 2f);
			}
		}
	}

	private bool AnimationWasInterruped()
	{
		// The clip counts as interrupted when more than one frame's time remains. For example,
		// length 1.0, time 0.9 and deltaTime 0.016 give 0.1 > 0.016, which is true.
		return (_anims[_curAnimationName].length - _anims[_curAnimationName].time) > Time.deltaTime;
	}

	public bool IsModelReady()
	{
		return _model != null;
	}
}
