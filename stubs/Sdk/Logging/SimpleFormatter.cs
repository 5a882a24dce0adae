// Stand-in for Logging.SimpleFormatter (the Logging library): a formatter with its MessageFormat ({0} = message).
namespace Logging
{
	public class SimpleFormatter : IFormatter
	{
		public string MessageFormat = "{0}";
	}
}
