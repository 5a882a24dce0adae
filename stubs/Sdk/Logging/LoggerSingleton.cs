// Stand-in for Logging.LoggerSingleton<T> (the Logging library): one logger per type T with its handlers and
// propagation flag; its name and level are taken and not kept.
using System.Collections.Generic;

namespace Logging
{
	public class LoggerSingleton<T>
	{
		private static readonly List<IHandler> handlers = new List<IHandler>();

		public static bool Propagate = true;

		public static void SetLoggerName(string name)
		{
		}

		public static void SetLevel(int value)
		{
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
