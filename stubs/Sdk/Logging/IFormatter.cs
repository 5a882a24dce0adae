// Stand-in for Logging.IFormatter (the Logging library): what turns a handler's records into lines.
namespace Logging
{
	public interface IFormatter
	{
	}
}
