/*
 * Registry of Data records keyed by id, built from nested DataList arrays. The constructor skips
 * null entries and those whose Validate returns false. Both the constructor and AddItem keep the
 * first item for an id and silently drop later duplicates. Lookup by id returns null when the id
 * is missing. GetItemsByType matches the exact runtime type, while GetItemListByType also includes
 * subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Database : IEnumerable<Data>
{
	private Dictionary<string, Data> _database;

	public Database(params DataList[][] dataListLists)
	{
		_database = new Dictionary<string, Data>();
		foreach (DataList[] dataLists in dataListLists)
		{
			foreach (DataList dataList in dataLists)
			{
				foreach (Data item in dataList.items)
				{
					if (item == null)
						continue;
					if (!item.Validate())
						continue;
					// Dictionary.Add throws on a duplicate or null id, and the empty catch turns
					// either case into a skip.
					try
					{
						_database.Add(item.id, item);
					}
					catch
					{
					}
				}
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public void AddItem(Data item)
	{
		try
		{
			_database.Add(item.id, item);
		}
		catch
		{
		}
	}

	public Data this[string name]
	{
		get
		{
			Data item;
			if (_database.TryGetValue(name, out item))
				return item;
			return null;
		}
	}

	public IEnumerable<Data> GetItemsByType<T>() where T : Data
	{
		return this.Where(i => i.GetType() == typeof(T));
	}

	public List<T> GetItemListByType<T>() where T : Data
	{
		List<T> result = new List<T>();
		foreach (Data item in _database.Values)
		{
			T typed = item as T;
			if (typed != null)
				result.Add(typed);
		}
		return result;
	}

	public List<string> GetItemIdsByType<T>() where T : Data
	{
		IEnumerable<Data> items = GetItemsByType<T>();
		List<string> ids = new List<string>();
		foreach (Data item in items)
			ids.Add(item.id);
		return ids;
	}

	public IEnumerator<Data> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}

	public void Clear()
	{
		_database.Clear();
	}
}
