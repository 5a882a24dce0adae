// Stand-in for UnityEngine.SystemInfo (Unity engine): describes the machine the headless game runs on; one device per persistent data folder.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }

		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)));
				return System.Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string graphicsDeviceName { get { return "Null Device"; } }
	}
}
