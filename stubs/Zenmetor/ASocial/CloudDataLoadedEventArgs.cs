// Stand-in for Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs (the maker's Play Games plug-in): saved cloud data.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public class CloudDataLoadedEventArgs : EventArgs
	{
		private readonly byte[] data;

		public CloudDataLoadedEventArgs(byte[] data)
		{
			this.data = data;
		}

		public byte[] GetRawSaveData()
		{
			return data;
		}
	}
}
