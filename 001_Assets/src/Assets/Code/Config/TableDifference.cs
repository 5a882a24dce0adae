using System.Collections.Generic;

public class TableDifference : Difference
{
	public class Item
	{
		public string id;
		public string parameter;
		public string newValue;
	}

	public List<Item> items = new List<Item>();
}
