// Stand-in for Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs (the maker's Play Games plug-in): saved cloud data;
// Play Games is not on this device, so none is raised.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public class CloudDataLoadedEventArgs : EventArgs
	{
		public byte[] GetRawSaveData()
		{
			return null;
		}
	}
}
