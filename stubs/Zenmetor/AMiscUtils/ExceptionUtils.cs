// Stand-in for Zenmetor.Plugins.AMiscUtils.ExceptionUtils (the maker's misc utilities): argument checks.
using System;

namespace Zenmetor.Plugins.AMiscUtils
{
	public static class ExceptionUtils
	{
		public static void ArgumentNotNull(object value, string name, object owner)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name, (owner == null ? string.Empty : owner.GetType().Name + ": ") + name + " must not be null");
			}
		}
	}
}
