// Stand-in for Gamespy.Common.Record (GameSpy SDK): the fields of one Sake record.
using System.Collections.Generic;

namespace Gamespy.Common
{
	public class Record
	{
		public Record(List<Field> fields)
		{
			Fields = fields ?? new List<Field>();
		}

		public List<Field> Fields { get; private set; }
	}
}
