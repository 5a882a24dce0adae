// Stand-in for Zenmetor.Plugins.AMiscUtils.Logger (the maker's misc utilities): tagged debug/error lines to the log.
namespace Zenmetor.Plugins.AMiscUtils
{
	public class Logger
	{
		private readonly string tag;

		public Logger(string tag)
		{
			this.tag = tag;
		}

		public void D(string format, params object[] args)
		{
			UnityEngine.Debug.Log(tag + ": " + StringUtils.Fmt(format, args));
		}

		public void E(string format, params object[] args)
		{
			UnityEngine.Debug.LogError(tag + ": " + StringUtils.Fmt(format, args));
		}
	}
}
