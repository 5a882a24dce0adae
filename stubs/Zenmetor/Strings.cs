// Stand-in for Zenmetor.Localization.Strings (the maker's localization library): reads the strings file that ships
// with the game, the text asset Resources/Strings/<locale> (English: Strings/en), one "ID=text" per line, "#"
// starts a comment line, "\n" in a text is a line break. A missing id gives back the id.
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Localization
{
	public static class Strings
	{
		private static Dictionary<string, string> table;

		public static string Locale
		{
			get { return "en"; }
		}

		public static string GetString(string id)
		{
			if (id == null)
			{
				return null;
			}
			if (table == null)
			{
				table = Load("Strings/" + Locale);
			}
			string text;
			return table.TryGetValue(id, out text) ? text : id;
		}

		public static string GetStringFormat(string id, params object[] args)
		{
			return string.Format(GetString(id), args);
		}

		private static Dictionary<string, string> Load(string path)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if (asset == null || asset.text == null)
			{
				Debug.LogError("Strings: no strings file " + path);
				return result;
			}
			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq <= 0)
				{
					continue;
				}
				result[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			return result;
		}
	}
}
