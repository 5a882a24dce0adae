// Stand-in for Logging.FileHandler (the Logging library): opens its file with the given mode (Create empties it)
// and keeps the formatter for its records.
using System.IO;

namespace Logging
{
	public class FileHandler : IHandler
	{
		private readonly string path;
		private IFormatter formatter = new SimpleFormatter();

		public FileHandler(string path, FileMode mode)
		{
			this.path = path;
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			new FileStream(path, mode, FileAccess.Write).Dispose();
		}

		public void SetFormatter(IFormatter formatter)
		{
			this.formatter = formatter;
		}
	}
}
