// Part of the local GameSpy stand-in server: everything it keeps in its data file.
using System.Collections.Generic;

namespace Gamespy
{
	internal class ServerData
	{
		public int NextProfileId { get; set; } = 1;
		public int NextRecordId { get; set; } = 1;
		public double ClockOffsetSeconds { get; set; }
		public List<ServerAccount> Accounts { get; set; } = new List<ServerAccount>();
		public Dictionary<string, int> Tickets { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, List<Dictionary<string, string>>> Tables { get; set; } = new Dictionary<string, List<Dictionary<string, string>>>();
	}
}
