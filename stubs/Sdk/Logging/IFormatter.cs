// Stand-in for Logging.IFormatter (the Logging library): turns a record into a line.
namespace Logging
{
	public interface IFormatter
	{
		string Format(string message);
	}
}
