// Stand-in for Zenmetor.Plugins.AMiscUtils.StringUtils (the maker's misc utilities).
namespace Zenmetor.Plugins.AMiscUtils
{
	public static class StringUtils
	{
		public static string Fmt(string format, params object[] args)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
		}

		public static bool IsEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
