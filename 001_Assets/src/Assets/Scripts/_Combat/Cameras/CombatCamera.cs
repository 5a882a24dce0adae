/*
 * Plays the combat camera's intro and slide animations and keeps the shadow-casting camera and the
 * shaker aligned with it. Start records the offset to the shadow camera and poses the intro at its
 * first frame. While an animation plays, Update reapplies that offset every frame and calls the
 * callback given to StartWave, and each animation plays at most once.
 */
using UnityEngine;
using System.Collections;

public class CombatCamera : MonoBehaviour {
	public float sideMovement = 1f;

	private ShadowController _shadowCamera;
	private UIShaker _shaker;
	private bool _wasSlide;
	private bool _wasIntro;
	private Vector3 _positionDifference;

	private Vector3 _startWaveShadowPosition;
	private System.Action _onPositionChanged;

	void Awake() {
		_shaker = gameObject.AddComponent<UIShaker>();
		_shadowCamera = (ShadowController)FindObjectOfType(typeof(ShadowController));
	}

	void Start() {
		_positionDifference = _shadowCamera.transform.position - transform.position;
		SetAnimationNormalizedTime("Anim", 0f);
	}

	void Update() {
		if (animation.isPlaying) MoveCamera();
	}

	/// <summary>
	/// Jumps to the end of the slide and marks it done, so StartWave will not play it again.
	/// </summary>
	public void TeleportCamera() {
		SetAnimationNormalizedTime("Slide", 1f);
		_wasSlide = true;
	}

	void MoveCamera() {
		_shadowCamera.transform.position = transform.position + _positionDifference;
		_shadowCamera.UpdateProjectionScaledMatrix();
		_shaker.UpdateAwakePosition();
		
		if (_onPositionChanged != null) _onPositionChanged();
	}

	public IEnumerator WaitTickAndStartWave(bool intro, bool slide, System.Action onPositionChanged) {
		yield return new WaitForEndOfFrame();
		
		StartWave(intro, slide, onPositionChanged);
	}

	public void StartWave(bool intro, bool slide, System.Action onPositionChanged) {
		_onPositionChanged = onPositionChanged;
		
		if (slide && !_wasSlide) {
			PlayAnimation("Slide");
			_wasSlide = true;
		}
		
		if (intro && !_wasIntro) {
			PlayAnimation("Anim");
			_wasIntro = true;
		}
	}

	/// <summary>
	/// Uses the first state whose name contains clipName, or clipName itself if none matches. It
	/// then plays, seeks, samples and stops, so the pose is applied without the clip running on.
	/// MoveCamera follows because Update syncs only while an animation plays.
	/// </summary>
	void SetAnimationNormalizedTime(string clipName, float normalizedTime) {
		foreach(AnimationState state in animation) {
			if (state.name.Contains(clipName)) {
				clipName = state.name;
				break;
			}
		}

		animation.clip = animation.GetClip(clipName);
		animation.Play(clipName);
		animation[clipName].normalizedTime = normalizedTime;
		animation.Sample();
		animation.Stop();
		MoveCamera();
	}

	void PlayAnimation(string clipName) {
		foreach(AnimationState state in animation) {
			if (state.name.Contains(clipName)) {
				clipName = state.name;
				break;
			}
		}

		animation.clip = animation.GetClip(clipName);
		animation.Play(clipName);
	}

	public void Shake() {
		_shaker.Run();
	}
}
