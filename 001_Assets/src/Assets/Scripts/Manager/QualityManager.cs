using UnityEngine;

public static class QualityManager
{
    private const int HIGH_SCREEN_SIZE = 960;
    private const string LOW_FOLDER_SUFFIX = "LQ";

    private static bool _initialized;
    private static bool _isDeviceHigh;

    public static void Init()
    {
        _isDeviceHigh = Mathf.Max(Screen.width, Screen.height) >= HIGH_SCREEN_SIZE;
        _initialized = true;
    }

    public static bool IsDeviceHigh()
    {
        if (!_initialized)
        {
            Init();
        }
        return _isDeviceHigh;
    }

    public static string GetFolderName(string baseName)
    {
        return IsDeviceHigh() ? baseName : baseName + LOW_FOLDER_SUFFIX;
    }
}
