// Stand-in for Logging.SimpleFormatter (the Logging library): formats a record with MessageFormat ({0} = message).
namespace Logging
{
	public class SimpleFormatter : IFormatter
	{
		public string MessageFormat = "{0}";

		public string Format(string message)
		{
			return string.Format(MessageFormat, message);
		}
	}
}
