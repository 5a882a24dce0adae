// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a file under a Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes;
		}

		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
	}
}
