// Stand-in for Zenmetor.ABTesting.ABTesting (the maker's A/B testing library): the parameters the game keeps for
// segmenting players, kept per player in PlayerPrefs as the device would.
namespace Zenmetor.ABTesting
{
	public static class ABTesting
	{
		public static readonly ABTestingParameters parameters = new ABTestingParameters();
	}
}
