// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keys kept in the file PlayerPrefs.txt in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
		static string _file;

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key);
			int result;
			return value != null && value.StartsWith("i:") && int.TryParse(value.Substring(2), out result) ? result : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key);
			return value != null && value.StartsWith("s:") ? value.Substring(2) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "i:" + value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "s:" + value);
		}

		internal static void Clear()
		{
			_values.Clear();
			_file = null;
		}

		static string Get(string key)
		{
			Load();
			string value;
			return _values.TryGetValue(key, out value) ? value : null;
		}

		static void Set(string key, string value)
		{
			Load();
			_values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in _values)
				lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
			File.WriteAllLines(_file, lines);
		}

		static void Load()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (file == _file)
				return;
			_file = file;
			_values.Clear();
			if (!File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
					_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}
	}
}
