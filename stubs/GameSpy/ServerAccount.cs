// Part of the local GameSpy stand-in server: one account as the server keeps it.
namespace Gamespy
{
	internal class ServerAccount
	{
		public int ProfileId { get; set; }
		public int NamespaceId { get; set; }
		public string Nick { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
	}
}
