using System;
using System.Collections.Generic;
using System.IO;
using com.zenmetor.plugins.ainapppurchase.unity;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.AAds;

public class EconomyJobsTests
{
	static PlayerProfile Profile
	{
		get { return GameManager.instance.profile; }
	}

	static Money Cash
	{
		get { return Profile.money.ToMoney(); }
	}

	static StringWriter Player(string script)
	{
		GameRun.NewPlayer();
		GameRun.Start("frames 5\ntap buttonTap\nframes 60");
		Profile.Tutorialstep = string.Empty;
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		GameRun.Start("frames 60\ntap buttonBack\nframes 30" + script);
		return log;
	}

	static SaveObject Saved()
	{
		return (SaveObject)SaveDocument.Load(GameManager.SaveFilePath).Root["PlayerProfile"];
	}

	static string Shown()
	{
		GameObject window = WindowManager.instance.GetCurWindow();
		PopupSimple popup = window != null ? window.GetComponent<PopupSimple>() : null;
		return window == null ? null : popup != null ? popup.textMessage.Text : window.name;
	}

	static void Answer(bool yes)
	{
		PopupSimple popup = WindowManager.instance.GetCurWindow().GetComponent<PopupSimple>();
		UIManager.Tap((yes ? popup.buttonLeft : popup.buttonRight).button.GetComponent<UIButton>());
		GameRun.Play("frames 5");
	}

	[Fact]
	public void EnergyRegeneratesOnServerTimeAndIsRefilledForHardCurrency()
	{
		StringWriter log = Player("");
		GameManager.instance.SpendEnergy(8);
		Assert.Equal(2, Profile.energy.value);
		SaveObject energy = new SaveObject();
		Profile.energy.Save(energy);
		((SaveObject)energy["PvP"])["LAST_TIME"] = new SaveString(Utils.GetCurTime().AddSeconds(-1830).Ticks.ToString());
		Profile.energy.Load(energy);
		GameRun.Play("frames 2");
		Assert.Equal(5, Profile.energy.value);

		for (int hard = 10; hard >= 0; hard -= 10)
		{
			WindowManager.instance.ShowWindow<PopupAddEnergy>("PopupAddEnergy").Init(Profile.energy, Profile.maxPower, "", "House");
			GameRun.Play("tap PopupAddEnergy/button\nframes 2");
			Assert.Equal(new[] { 10, hard }, new[] { Profile.energy.value, Cash.hard });
			GameManager.instance.SpendEnergy(1);
		}
		WindowManager.instance.ShowWindow<PopupAddEnergy>("PopupAddEnergy").Init(Profile.energy, Profile.maxPower, "", "House");
		GameRun.Play("tap PopupAddEnergy/button\nframes 2");
		Assert.Equal("PopupBankMini", Shown());
		Assert.Equal(9, Profile.energy.value);
		Assert.Contains("PVE_OUT_OF_ENERGY", log.ToString());
	}

	[Fact]
	public void DailyBonusIsCreditedSavedAndShownOncePerDay()
	{
		StringWriter log = Player("");
		Answer(false);
		Assert.Equal("PopupDailyBonus", Shown());
		Assert.Equal(1150, Cash.soft);
		Assert.Equal(1150, (int)Saved()["CurrentSoftCurrency"]);
		Assert.Contains("DAILY_BONUS [Soft money, 150, Consecutive Days, 1, Total Days, 1", log.ToString());

		GameRun.Start("frames 60\ntap buttonBack\nframes 30");
		Assert.NotEqual("PopupDailyBonus", Shown());
		Assert.Equal(1150, Cash.soft);
	}

	[Fact]
	public void XpLevelsThePlayerUpWithTheLevelRewardAndFullEnergy()
	{
		StringWriter log = Player("");
		GameManager.instance.SpendEnergy(7);
		int soft = Cash.soft;
		Profile.AddXP(60);
		Assert.Equal(new[] { 2, 10, 11 }, new[] { Profile.level, Profile.xp, Profile.energy.value });
		Assert.Equal(new[] { soft + 200, 21 }, new[] { Cash.soft, Cash.hard });
		GameRun.Play("frames 2");
		Assert.Equal(2, (int)Saved()["CurrentLevel"]);
		Assert.Contains("LEVEL_ACHIEVED", log.ToString());
	}

	[Fact]
	public void HiringFromAPackAddsANewGangsterSpendsThePriceAndAdvancesTheChain()
	{
		StringWriter log = Player("\ntap buttonHire/button\nframes 5\ntap buttonTabOffers/button\nframes 5");
		int gang = Profile.gangstersInventory.Count;
		int fresh = Profile.GetNewGangstersCount();
		GameRun.Play("tap CardPackView0/buttonHire\nframes 100");
		Assert.Equal(new[] { gang + 1, fresh + 1 }, new[] { Profile.gangstersInventory.Count, Profile.GetNewGangstersCount() });
		Assert.Equal(15, Cash.hard);
		Assert.Equal(1, Profile.packProgression.GetItem("ChainOffer01").step);
		Assert.Equal(1, Profile.packMastery);
		Assert.Contains("PACK_CONSUMABLE_PURCHASED", log.ToString());

		Profile.gangstersInventory.limit = gang + 1;
		GameRun.Play("tap CardPackView0/buttonHire\nframes 5");
		Assert.Equal("Your gang is full. Add slots, train or sell gangsters.", Shown());
		Profile.gangstersInventory.limit = 20;
		GameRun.Play("tap buttonTabEGang/button\nframes 5\ntap CardPackView0/buttonHire\nframes 100\ntap CardPackView0/buttonHire\nframes 5");
		Assert.Equal(new[] { gang + 2, 5 }, new[] { Profile.gangstersInventory.Count, Cash.hard });
		Assert.Equal("PopupBankMini", Shown());
	}

	[Fact]
	public void BankShowsEveryPackOfItsGroupAndPurchasesAreAnsweredUnpaidAndNothingIsCredited()
	{
		StringWriter log = Player("\ntap buttonStore/button\nframes 5");
		List<string> tiles = new List<string>();
		foreach (CurrencyStoreFrontItem tile in UnityEngine.Object.FindObjectsOfType(typeof(CurrencyStoreFrontItem)))
			tiles.Add(tile.tapjoy.active ? tile.textDescAdd.Text : tile.textDesc.Text + (tile.notAvailable.IsHidden() ? "" : " n/a"));
		Assert.Equal(new[] { "[#FFCD2C]Free gold", "[#FFCD2C]ѫ 50[#FFFFFF] n/a", "[#FFCD2C]ѫ 150[#FFFFFF] n/a" }, tiles.ToArray());
		Assert.Null(GameObject.Find("buyButton"));
		GameRun.Play("tap tapjoyButton\nframes 5");
		Assert.Equal("PopupFreeGold", Shown());
		AAds.PlayHaven.RaiseShouldMakePurchase("com.zenmetor.btg2.hc02");
		GameRun.Play("frames 5");
		Assert.Equal("The purchase failed.", Shown());
		Assert.Equal(20, Cash.hard);
		Assert.Contains("A_IAP_FAILED", log.ToString());
	}

	[Fact]
	public void PaidBankPurchaseCreditsTheCurrencyConfirmsTheReceiptAndSavesAndAnUnconfirmedOneIsRecoveredAndTheSpenderLevelIsKeptPerPlayer()
	{
		UnityAInAppPurchase.TestSetPaid(true);
		UnityAInAppPurchase.TestSetPrice("com.zenmetor.btg2.hc02", "$4.99");
		try
		{
			StringWriter log = Player("\ntap buttonStore/button\nframes 5\ntap buyButton\nframes 10");
			Assert.Equal(170, Cash.hard);
			Assert.Equal("You bought [#FFCD2C]ѫ 150[#FFFFFF].", Shown());
			Assert.Equal(170, (int)Saved()["CurrentHardCurrency"]);
			Assert.Contains("Confirm(token=token.", log.ToString());

			GameRun.Play("tap buyButton");
			log = new StringWriter();
			Console.SetOut(log);
			GameRun.Start("frames 60\ntap buttonBack\nframes 10");
			Assert.Equal(320, Cash.hard);
			Assert.Equal(320, (int)Saved()["CurrentHardCurrency"]);
			Assert.Matches("IAP_COMPLETED .*Gold02.*Spender Level, 1,", log.ToString());
			Assert.Contains("Spender Level, 0,", Player("\ntap buttonStore/button\nframes 5").ToString());
		}
		finally
		{
			UnityAInAppPurchase.TestSetPaid(false);
			UnityAInAppPurchase.TestSetPrice("com.zenmetor.btg2.hc02", null);
		}
	}

	[Fact]
	public void FreeCurrencyFromOfferWallsVideoAdsAndTapjoyIsCreditedSavedAndShown()
	{
		StringWriter log = Player("");
		Reward reward = new Reward(5, "hc");
		SponsorPay.RaiseRewardsReceived(new RewardsReceivedEventArgs(true, new IReward[] { reward }));
		Assert.Equal(new[] { 25, 1 }, new[] { Cash.hard, reward.Confirmed ? 1 : 0 });
		Assert.Equal("You earned 5 gold.", Shown());
		VideoAds.RaiseVideoAdsAwarded(new VideoAdsAwardEventArgs(new VideoAdsReward[] { new VideoAdsReward("adcolony", "gold", 3) }));
		Gifting.RaiseRewardsReceived(new RewardsReceivedEventArgs(true, new IReward[] { new Reward(4, "hc") }));
		GameManager.instance.SendMessage("onTapjoyPointsReceived", "2");
		GameRun.Play("frames 2");
		Assert.Equal(34, Cash.hard);
		Assert.Equal("You earned 2 gold.", Shown());
		Assert.Equal(34, (int)Saved()["CurrentHardCurrency"]);
		AAds.PlayHaven.RaiseShouldMakePurchase("com.zenmetor.tapjoy");
		Assert.Contains("HC_EARNED [Source, VideoAd, Amount, 3", log.ToString());
		Assert.Contains("resolution buy for 1 x com.zenmetor.tapjoy", log.ToString());
	}

	[Fact]
	public void NotEnoughCashConvertsHardToSoftForTheWholeDeficitBuyingHardCurrencyFirstWhenShort()
	{
		StringWriter log = Player("");
		Money price = new Money(1500, 0, 0);
		Convert(price);
		Assert.Equal(1500, price.soft);
		Assert.Equal(new[] { 1500, 17 }, new[] { Cash.soft, Cash.hard });
		Assert.Equal("Exchange complete.", Shown());

		Convert(new Money(7500, 0, 0));
		Assert.Equal("The purchase failed.", Shown());
		Assert.Matches("A_IAP_PURCHASE_REQUESTED .*com.zenmetor.btg2.hc01", log.ToString());
		Assert.Contains("AInAppPurchase.Android: onPurchaseResponse: error||com.zenmetor.btg2.hc01|", log.ToString());
		UnityAInAppPurchase.TestSetPaid(true);
		try
		{
			Convert(new Money(7500, 0, 0));
			Assert.Equal("The purchase failed.", Shown());
			UnityAInAppPurchase.TestSetPrice("com.zenmetor.btg2.hc01", "$1.99");
			Convert(new Money(7500, 0, 0));
			Assert.Equal(new[] { 7500, 17 + 50 - 30 }, new[] { Cash.soft, Cash.hard });
		}
		finally
		{
			UnityAInAppPurchase.TestSetPaid(false);
			UnityAInAppPurchase.TestSetPrice("com.zenmetor.btg2.hc01", null);
		}
	}

	static void Convert(Money price)
	{
		WindowManager.instance.ShowWindow<PopupNotEnoughCash>("PopupNotEnoughCash").SetData(price, 1);
		GameRun.Play("tap buttonConvert\nframes 10");
	}
}
