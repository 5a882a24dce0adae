using System.Collections.Generic;
using UnityEngine;

public static class AudioManager
{
    private const string SOUNDS_PATH = "Sounds/";

    private static GameObject _host;
    private static Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();
    private static List<AudioSource> _suspended = new List<AudioSource>();

    private static AudioSource GetSource(string soundName)
    {
        if (!_host)
        {
            _host = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(_host);
            _sounds.Clear();
        }
        AudioSource source;
        if (!_sounds.TryGetValue(soundName, out source))
        {
            source = _host.AddComponent<AudioSource>();
            source.clip = Resources.Load(SOUNDS_PATH + soundName) as AudioClip;
            _sounds[soundName] = source;
        }
        return source;
    }

    public static void Play(string soundName)
    {
        AudioSource source = GetSource(soundName);
        source.volume = SoundUtils.SfxVolume;
        source.Play();
    }

    public static void PlayIfNotPlaying(string soundName)
    {
        if (!GetSource(soundName).isPlaying)
        {
            Play(soundName);
        }
    }

    public static void Suspend()
    {
        _suspended.Clear();
        foreach (AudioSource source in Object.FindObjectsOfType(typeof(AudioSource)))
        {
            if (source.isPlaying)
            {
                source.Stop();
                if (source.loop)
                {
                    _suspended.Add(source);
                }
            }
        }
    }

    public static void Resume()
    {
        foreach (AudioSource source in _suspended)
        {
            if (source)
            {
                source.Play();
            }
        }
        _suspended.Clear();
    }
}
