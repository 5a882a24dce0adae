// Stand-in for Java class android.os.Build (Android SDK): the device model is this host's name.
namespace android.os
{
	public class Build
	{
		public static string MODEL = System.Environment.MachineName;
	}
}
