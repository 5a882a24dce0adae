public static class MatRevenueTracking
{
	private const string ACTION_PURCHASE = "purchase";

	public static void TrackRevenue(double amount)
	{
		if (amount <= 0)
		{
			return;
		}
		AStats.MobileAppTracking.TrackAction(ACTION_PURCHASE);
	}
}
