// Stand-in for the parameter store of Zenmetor.ABTesting (the maker's A/B testing library): each value is kept in
// PlayerPrefs under "ABTesting.<key>" with its type, so that it reads back as the value that was set.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenmetor.ABTesting
{
	public class ABTestingParameters
	{
		private const string KeyPrefix = "ABTesting.";

		public object this[string key]
		{
			get
			{
				object value;
				if (!TryGetValue(key, out value))
				{
					throw new KeyNotFoundException(key);
				}
				return value;
			}
			set
			{
				PlayerPrefs.SetString(KeyPrefix + key, value.GetType().FullName + "|" + Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		public bool TryGetValue(string key, out object value)
		{
			string stored = PlayerPrefs.GetString(KeyPrefix + key, null);
			if (stored == null)
			{
				value = null;
				return false;
			}
			int bar = stored.IndexOf('|');
			value = Convert.ChangeType(stored.Substring(bar + 1), Type.GetType(stored.Substring(0, bar)), CultureInfo.InvariantCulture);
			return true;
		}
	}
}
