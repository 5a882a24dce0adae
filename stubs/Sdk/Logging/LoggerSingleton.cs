// Stand-in for Logging.LoggerSingleton<T> (the Logging library): one named logger per type T with its level,
// handlers and propagation flag.
using System.Collections.Generic;

namespace Logging
{
	public class LoggerSingleton<T>
	{
		private static string loggerName = typeof(T).Name;
		private static int level;
		private static readonly List<IHandler> handlers = new List<IHandler>();

		public static bool Propagate = true;

		public static void SetLoggerName(string name)
		{
			loggerName = name;
		}

		public static void SetLevel(int value)
		{
			level = value;
		}

		public static int GetHandlerCount()
		{
			return handlers.Count;
		}

		public static IHandler GetHandler(int index)
		{
			return handlers[index];
		}

		public static void AddHandler(IHandler handler)
		{
			handlers.Add(handler);
		}

		public static void RemoveHandler(IHandler handler)
		{
			handlers.Remove(handler);
		}
	}
}
