// Stand-in for AStats (the maker's analytics plug-in: Flurry, Kontagent, MobileAppTracking): no analytics service,
// each event is written to the log.
using UnityEngine;

public static class AStats
{
	public static void Init()
	{
		Debug.Log("AStats: init");
	}

	private static void Write(string service, string what, string[] parameters)
	{
		Debug.Log("AStats." + service + ": " + what + (parameters == null || parameters.Length == 0 ? string.Empty : " [" + string.Join(", ", parameters) + "]"));
	}

	public static class Flurry
	{
		public static void StartSession()
		{
			Write("Flurry", "session start", null);
		}

		public static void EndSession()
		{
			Write("Flurry", "session end", null);
		}

		public static void SetExtras(string[] extras)
		{
			Write("Flurry", "extras", extras);
		}

		public static void LogEvent(string name, params string[] parameters)
		{
			Write("Flurry", name, parameters);
		}
	}

	public static class Kontagent
	{
		public static void StartSession()
		{
			Write("Kontagent", "session start", null);
		}

		public static void EndSession()
		{
			Write("Kontagent", "session end", null);
		}

		public static void LogEvent(string name, string[] parameters)
		{
			Write("Kontagent", name, parameters);
		}

		public static void RevenueTracking(int cents)
		{
			Write("Kontagent", "revenue " + cents, null);
		}
	}

	public static class MobileAppTracking
	{
		public static void Init()
		{
			Write("MobileAppTracking", "init", null);
		}

		public static void TrackAction(string action)
		{
			Write("MobileAppTracking", action, null);
		}
	}
}
