using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
	public static IEnumerator Play(this Animation animation, string clipName)
	{
		return Play(animation, clipName, true);
	}

	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale)
	{
		AnimationClip clip = animation.GetClip(clipName);
		if (clip == null)
		{
			yield break;
		}
		animation.Play(clipName);
		if (useTimeScale)
		{
			yield return new WaitForSeconds(clip.length);
			yield break;
		}
		AnimationState state = animation[clipName];
		float start = Time.realtimeSinceStartup;
		float progress = 0f;
		while (progress < 1f)
		{
			progress = clip.length > 0f ? (Time.realtimeSinceStartup - start) / clip.length : 1f;
			state.normalizedTime = Mathf.Clamp01(progress);
			animation.Sample();
			yield return null;
		}
	}
}
