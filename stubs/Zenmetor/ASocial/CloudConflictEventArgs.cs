// Stand-in for Zenmetor.Plugins.ASocial.CloudConflictEventArgs (the maker's Play Games plug-in): the cloud side of
// a save conflict.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public class CloudConflictEventArgs : EventArgs
	{
		private readonly string cloudData;

		public CloudConflictEventArgs(string cloudData)
		{
			this.cloudData = cloudData;
		}

		public string GetCloudData()
		{
			return cloudData;
		}
	}
}
