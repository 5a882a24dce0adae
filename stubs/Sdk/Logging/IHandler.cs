// Stand-in for Logging.IHandler (the Logging library, Python-logging-like): where a logger's records go.
namespace Logging
{
	public interface IHandler
	{
		void SetFormatter(IFormatter formatter);
	}
}
