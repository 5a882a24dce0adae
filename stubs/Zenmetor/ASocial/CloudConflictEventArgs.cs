// Stand-in for Zenmetor.Plugins.ASocial.CloudConflictEventArgs (the maker's Play Games plug-in): the cloud side of
// a save conflict; Play Games is not on this device, so none is raised.
using System;

namespace Zenmetor.Plugins.ASocial
{
	public class CloudConflictEventArgs : EventArgs
	{
		public string GetCloudData()
		{
			return null;
		}
	}
}
