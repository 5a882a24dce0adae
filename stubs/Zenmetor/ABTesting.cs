// Stand-in for Zenmetor.ABTesting.ABTesting (the maker's A/B testing library): the parameters the game keeps for
// segmenting players, held for the session.
using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	public static class ABTesting
	{
		public static readonly IDictionary<string, object> parameters = new Dictionary<string, object>();
	}
}
