/*
 * Appends lines to network_log.txt under the persistent data path; the first LogLive call in the
 * process deletes the file first, and LogDev does nothing.
 */
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public class NetworkLogger
{
	static bool sessionStarted = false;

	public static void LogLive(string str)
	{
		// clear previous log...
		if(!sessionStarted)
		{
			File.Delete(GetPath());
			sessionStarted = true;
		}
		File.AppendAllText(GetPath(), str + "\r\n");
	}

	public static void LogDev(string str)
	{
	}

	private static string GetPath()
	{
		return Path.Combine(Application.persistentDataPath, "network_log.txt");
	}
}
