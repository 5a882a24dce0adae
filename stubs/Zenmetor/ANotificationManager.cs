// Stand-in for ANotificationManager (the maker's local-notification plug-in): keeps the scheduled notifications
// (ScheduledNotifications, for the host) and the on/off setting, which Android keeps across runs (PlayerPrefs here).
using System.Collections.Generic;
using UnityEngine;

public static class ANotificationManager
{
	public class Notification
	{
		public int seconds;
		public string message;
		public string extra;
	}

	private const string EnabledKey = "ANotificationManager.enabled";

	private static readonly List<Notification> scheduled = new List<Notification>();

	public static IList<Notification> ScheduledNotifications
	{
		get { return scheduled.AsReadOnly(); }
	}

	public static void Init(string config)
	{
	}

	public static bool IsEnabled()
	{
		return PlayerPrefs.GetInt(EnabledKey, 1) != 0;
	}

	public static void SetEnabled(bool enabled)
	{
		PlayerPrefs.SetInt(EnabledKey, enabled ? 1 : 0);
		if (!enabled)
		{
			scheduled.Clear();
		}
	}

	public static void ScheduleNotificationSecFromNow(int seconds, string message, string extra)
	{
		if (!IsEnabled())
		{
			return;
		}
		Notification notification = new Notification();
		notification.seconds = seconds;
		notification.message = message;
		notification.extra = extra;
		scheduled.Add(notification);
	}

	public static void ClearScheduledNotifications()
	{
		scheduled.Clear();
	}

	public static void ClearActiveNotifications()
	{
	}
}
