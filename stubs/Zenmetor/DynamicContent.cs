// Stand-in for Zenmetor.DynamicContentPipeline.DynamicContent (the maker's downloadable-content pipeline): there is
// no content server, so a check finds no update, no A/B variant and no asset-bundle index.
namespace Zenmetor.DynamicContentPipeline
{
	public static class DynamicContent
	{
		public class CheckReport
		{
			public bool isBinaryObsolete;
			public object newCustomDynamicContent;
		}

		public class ABTestingVariant
		{
			public string VariantId;
		}

		public class IndexInfo
		{
			public string BuildTag;
		}

		private static CheckReport lastCheckReport = new CheckReport();

		public static CheckReport LastCheckReport
		{
			get { return lastCheckReport; }
		}

		public static ABTestingVariant ABTestingResolution
		{
			get { return null; }
		}

		public static IndexInfo AssetBundlesIndexInfo
		{
			get { return null; }
		}

		public static bool CheckForUpdates()
		{
			lastCheckReport = new CheckReport();
			return false;
		}
	}
}
