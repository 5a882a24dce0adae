// Stand-in for Gamespy.Common.RequestState (GameSpy SDK): the state an SDK call reports when polled.
namespace Gamespy.Common
{
	public enum RequestState
	{
		Complete,
		Error,
		Fail,
		TimedOut
	}
}
