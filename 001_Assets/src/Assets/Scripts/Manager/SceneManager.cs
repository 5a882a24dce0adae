using System;
using System.Collections;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public float fadeInTime = 0.5f;

    public Action actionSceneLoaded;

    private bool _loading = false;
    private bool _fadeIn = false;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public bool AreScenesLoading()
    {
        return _loading;
    }

    public bool AreScenesLoadingOrFadeIn()
    {
        return _loading || _fadeIn;
    }

    public void LoadScenes(params string[] scenes)
    {
        LoadScenes(-1, true, 1, 0f, scenes);
    }

    public void LoadScenes(int loadingScreen, bool fadeIn, int waitFrames, float minLoadingTime, string[] scenes)
    {
        _loading = true;
        _fadeIn = fadeIn;
        StartCoroutine(LoadScenesC(fadeIn, waitFrames, minLoadingTime, scenes));
    }

    public void LoadSceneAdditiveFast(string scene, Action actionLoaded)
    {
        _loading = true;
        _fadeIn = false;
        StartCoroutine(LoadSceneAdditiveFastC(scene, actionLoaded));
    }

    private IEnumerator LoadScenesC(bool fadeIn, int waitFrames, float minLoadingTime, string[] scenes)
    {
        float start = Time.realtimeSinceStartup;
        yield return null;

        for (int i = 0; i < scenes.Length; i++)
        {
            if (i == 0)
            {
                Application.LoadLevel(scenes[i]);
            }
            else
            {
                Application.LoadLevelAdditive(scenes[i]);
            }
            yield return null;
        }

        for (int i = 0; i < waitFrames; i++)
        {
            yield return null;
        }
        while (Time.realtimeSinceStartup - start < minLoadingTime)
        {
            yield return null;
        }

        _loading = false;
        OnSceneLoaded();

        if (fadeIn)
        {
            float fadeStart = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - fadeStart < fadeInTime)
            {
                yield return null;
            }
        }
        _fadeIn = false;
    }

    private IEnumerator LoadSceneAdditiveFastC(string scene, Action actionLoaded)
    {
        Application.LoadLevelAdditive(scene);
        yield return null;

        _loading = false;
        if (actionLoaded != null)
        {
            actionLoaded();
        }
        OnSceneLoaded();
    }

    private void OnSceneLoaded()
    {
        if (actionSceneLoaded != null)
        {
            actionSceneLoaded();
        }
    }
}
