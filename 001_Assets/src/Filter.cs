/*
 * Parses a space-separated list such as "rare=0.7 epic=0.3" into FilterCategory entries, each a
 * category with a chance, and exposes them by index and by enumeration. Null, empty or blank input
 * gives an empty array.
 */
using System;
using System.Collections;
using System.Globalization;

[Serializable]
public class FilterCategory : Chanceable
{
	public string category;
}

[Serializable]
public class Filter : IEnumerable
{
	public FilterCategory[] filter;

	public Filter(string items, string warnTitle)
	{
		if (!string.IsNullOrEmpty(items))
		{
			string[] entries = items.Trim().Split(' ');
			if (entries.Length > 0 && entries[0].Length > 0)
			{
				filter = new FilterCategory[entries.Length];
				for (int i = 0; i < filter.Length; i++)
				{
					filter[i] = new FilterCategory();
					string[] pair = entries[i].Trim().Split('=');
					// Malformed entries stay as a default FilterCategory with no category, so
					// Length still counts them.
					if (pair.Length != 2)
						continue;
					filter[i].category = pair[0];
					// Commas are turned into dots, so "0,5" also parses as 0.5.
					filter[i].chance = float.Parse(pair[1].Replace(",", "."), CultureInfo.InvariantCulture);
				}
			}
			else
			{
				filter = new FilterCategory[0];
			}

			if (warnTitle != null)
				Data.CheckChancesSum(filter);
		}
		else
		{
			filter = new FilterCategory[0];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public FilterCategory this[int id]
	{
		get { return filter[id]; }
		set { filter[id] = value; }
	}

	public int Length
	{
		get { return filter.Length; }
	}

	public IEnumerator GetEnumerator()
	{
		return filter.GetEnumerator();
	}
}
