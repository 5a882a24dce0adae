/*
 * Static wrapper whose Init runs the initialize hook once per process, guarded by a static flag.
 * Interstitial requests go to the show hook whether or not Init has run. Both hooks have empty
 * bodies.
 */
namespace Zenmetor
{
  public class ChartBoost
  {
    private static bool isInitialized;

    private static void ChartBoost_initialize(string appId, string appSignature)
    {
    }

    private static void ChartBoost_showInterstitial(string location)
    {
    }

    public static void Init(string appId, string appSignature)
    {
      // Repeated calls return here, so later credentials are ignored.
      if (ChartBoost.isInitialized)
        return;
      ChartBoost.ChartBoost_initialize(appId, appSignature);
      ChartBoost.isInitialized = true;
    }

    public static void ShowInterstitial()
    {
      ChartBoost.ShowInterstitial((string) null);
    }

    public static void ShowInterstitial(string location)
    {
      ChartBoost.ChartBoost_showInterstitial(location);
    }
  }
}
