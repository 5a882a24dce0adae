using System.Globalization;
using UnityEngine;

public static class SoundUtils
{
	private const string KEY_SFX_VOLUME = "SfxVolume";
	private const string KEY_MUSIC_VOLUME = "MusicVolume";

	public static float SfxVolume
	{
		get { return GetVolume(KEY_SFX_VOLUME); }
		set { SetVolume(KEY_SFX_VOLUME, value); }
	}

	public static float MusicVolume
	{
		get { return GetVolume(KEY_MUSIC_VOLUME); }
		set { SetVolume(KEY_MUSIC_VOLUME, value); }
	}

	private static float GetVolume(string key)
	{
		float volume;
		if (!float.TryParse(PlayerPrefs.GetString(key, "1"), NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
		{
			volume = 1f;
		}
		return Mathf.Clamp01(volume);
	}

	private static void SetVolume(string key, float volume)
	{
		PlayerPrefs.SetString(key, Mathf.Clamp01(volume).ToString(CultureInfo.InvariantCulture));
	}

	private static float GetVolume(AudioSource source)
	{
		return source.loop ? MusicVolume : SfxVolume;
	}

	public static void UpdateVolumes(AudioSource[] sources)
	{
		if (sources == null)
		{
			return;
		}
		foreach (AudioSource source in sources)
		{
			if (source != null)
			{
				source.volume = GetVolume(source);
			}
		}
	}

	public static void SetClip(AudioSource source, string resource)
	{
		if (source == null || string.IsNullOrEmpty(resource))
		{
			return;
		}
		source.clip = Resources.Load(resource) as AudioClip;
		source.volume = GetVolume(source);
		source.Play();
	}
}
