// Part of the local GameSpy stand-in server: its data file (setting GAMESPY_STANDIN_DATA, default in the temp folder; a new one starts from NewServerData.json), read-modify-written under a file lock per call so game processes share it; and its accounts.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;
using Gamespy.Qr;

namespace Gamespy
{
	internal static class StandInServer
	{
		public const string DATA_SETTING = "GAMESPY_STANDIN_DATA";
		const string SEED = "NewServerData.json";

		public static string DataPath()
		{
			string path = Environment.GetEnvironmentVariable(DATA_SETTING);
			return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "gamespy_standin.json") : Path.GetFullPath(path);
		}

		public static bool Reachable
		{
			get { return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable; }
		}

		public static T Transact<T>(Func<ServerData, T> call)
		{
			string path = DataPath();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
			while (true)
			{
				FileStream file;
				try
				{
					file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				}
				catch (IOException)
				{
					if (DateTime.UtcNow > giveUp)
						throw;
					Thread.Sleep(10);
					continue;
				}
				using (file)
				{
					byte[] bytes = new byte[file.Length];
					file.ReadExactly(bytes);
					string before = Encoding.UTF8.GetString(bytes);
					ServerData data = before.Length == 0 ? NewData() : JsonSerializer.Deserialize<ServerData>(before);
					T result = call(data);
					string after = JsonSerializer.Serialize(data);
					if (after != before)
					{
						file.SetLength(0);
						file.Write(Encoding.UTF8.GetBytes(after));
					}
					return result;
				}
			}
		}

		static ServerData NewData()
		{
			using (Stream seed = typeof(StandInServer).Assembly.GetManifestResourceStream(SEED))
				return JsonSerializer.Deserialize<ServerData>(seed);
		}

		public static QrResult CreateAccount(ServerData data, int namespaceId, string email, string nick, string password)
		{
			foreach (ServerAccount a in data.Accounts)
			{
				if (a.NamespaceId == namespaceId && string.Equals(a.Nick, nick, StringComparison.OrdinalIgnoreCase))
					return QrResult.UniqueNicknameAlreadyInUse;
			}
			foreach (ServerAccount a in data.Accounts)
			{
				if (string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) && a.Password != password)
					return QrResult.UserFoundForEmailButNotSamePassword;
			}
			ServerAccount account = new ServerAccount();
			account.ProfileId = data.NextProfileId++;
			account.NamespaceId = namespaceId;
			account.Nick = nick;
			account.Email = email;
			account.Password = password;
			data.Accounts.Add(account);
			return QrResult.Success;
		}

		public static QrResult Authenticate(ServerData data, int namespaceId, string nick, string password, out int profileId, out string ticket)
		{
			profileId = 0;
			ticket = null;
			ServerAccount account = data.Accounts.Find(a => a.NamespaceId == namespaceId && string.Equals(a.Nick, nick, StringComparison.OrdinalIgnoreCase));
			if (account == null)
				return QrResult.UserNotFound;
			if (account.Password != password)
				return QrResult.InvalidPassword;
			profileId = account.ProfileId;
			ticket = Guid.NewGuid().ToString("N");
			data.Tickets[ticket] = profileId;
			return QrResult.Success;
		}

		public static int ProfileOf(ServerData data, string ticket)
		{
			int profileId;
			return ticket != null && data.Tickets.TryGetValue(ticket, out profileId) ? profileId : 0;
		}
	}
}
