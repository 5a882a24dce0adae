using System.Collections;
using UnityEngine;

public class NameComp : IComparer
{
	public int Compare(object x, object y)
	{
		return string.CompareOrdinal(((Component)x).name, ((Component)y).name);
	}
}
