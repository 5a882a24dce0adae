// Stand-in for Logging.FileHandler (the Logging library): opens its file with the given mode (Create empties it);
// nothing is written to it.
using System.IO;

namespace Logging
{
	public class FileHandler : IHandler
	{
		public FileHandler(string path, FileMode mode)
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			new FileStream(path, mode, FileAccess.Write).Dispose();
		}

		public void SetFormatter(IFormatter formatter)
		{
		}
	}
}
