using UnityEngine;

public class MATHelper
{
    private const float SECONDS_PER_HOUR = 3600f;

    private int _trackedHours;

    public MATHelper(float gamePlayTime)
    {
        _trackedHours = Mathf.FloorToInt(gamePlayTime / SECONDS_PER_HOUR);
    }

    public void Update(float gamePlayTime)
    {
        int hours = Mathf.FloorToInt(gamePlayTime / SECONDS_PER_HOUR);
        while (_trackedHours < hours)
        {
            _trackedHours++;
            AStats.MobileAppTracking.TrackAction("gameplay_" + _trackedHours + "h");
        }
    }
}
