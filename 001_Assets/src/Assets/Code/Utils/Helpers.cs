using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AAds;

public static class Helpers
{
	private const string REVIVE_COST_ITEM = "BTG2_REVIVE_COST";

	public static void LogToConsoleAndFileAsDev(string message)
	{
		Debug.Log(message);
		NetworkLogger.LogDev(message);
	}

	public static void AddMoreSlots(int count)
	{
		GameManager.instance.profile.gangstersInventory.limit += count;
	}

	public static void AddMoreFriendSlots(int count)
	{
		GameManager.instance.profile.AddPurchasedFriendSlot(count);
	}

	public static Money GetReviveCost()
	{
		Money cost = new Money(10, Money.HC);
		foreach (ShopConfigItem item in GameManager.instance.GetShopConfig().items)
		{
			CurrencyShopItem currencyItem = item as CurrencyShopItem;
			if (currencyItem != null && currencyItem.id == REVIVE_COST_ITEM)
			{
				cost = new Money(currencyItem.amount, currencyItem.currency);
				break;
			}
		}
		return cost;
	}

	public static DataGangster GetRandomGangsterWithTagGreaterThan(int tag)
	{
		List<DataGangster> all = GameManager.instance.database.GetItemListByType<DataGangster>();
		List<DataGangster> tagged = all.FindAll(delegate(DataGangster g) { return g.showIcon > tag; });
		List<DataGangster> pool = tagged.Count > 0 ? tagged : all;
		return pool.Count > 0 ? pool[Random.Range(0, pool.Count)] : null;
	}

	public static string GetCurrentScreen()
	{
		GameObject window = WindowManager.instance != null ? WindowManager.instance.GetCurWindow() : null;
		return window != null ? window.name : GameManager.instance.currentState.ToString();
	}

	public static void ProcessGetFreeGold()
	{
		Dialogs.ShowMoreGames();
	}

	public static void ShowTapjoy()
	{
		SponsorPay.LaunchOfferWall();
	}

	public static void OnSupport()
	{
		Application.OpenURL(GameManager.instance.consts.forumURL);
	}

	public static void OnPrivacyTerms()
	{
		Application.OpenURL(GameManager.instance.consts.privacyTermsURL);
	}

	public static void OnMoreGames()
	{
		GameManager.instance.ShowPlayhaven("more_games", false);
	}
}
