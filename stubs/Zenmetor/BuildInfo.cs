// Stand-in for Zenmetor.UnityBuildSystem.BuildInfo (the maker's build system): the values the build stamps in.
namespace Zenmetor.UnityBuildSystem
{
	public static class BuildInfo
	{
		public static readonly string bundleId = "com.zenmetor.btg2";
		public static readonly string bundleVersion = "1.0.0";
		public static readonly string buildTag = "google";
	}
}
