using System.Collections.Generic;

public static class LangUtils
{
	public static void AddArray<T>(this List<T> list, T[] items)
	{
		list.AddRange(items);
	}

	public static void AddCollection<T>(this List<T> list, IEnumerable<T> items)
	{
		list.AddRange(items);
	}
}
