/*
 * Drives the menu shop, the buy-coins screen and the comeback reward through the harness, reading
 * coins back from PlayerPrefs. Harness.Restart boots again on the same data folder, so checks made
 * after it show what was saved. Store.PayNext marks the next purchase of a product as paid;
 * without it, a purchase ends unpaid.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuShopTests
{
	/// <summary>
	/// A fresh data folder may have no Coins key, so the starting amount serves as the default.
	/// </summary>
	static int Coins() { return PlayerPrefs.GetInt(Strings.PKeyCoins, Constants.StartingCoins); }
	static MenuShopManager Shop() { return MenuManager.me.menuShopManager; }
	static bool Enabled(string text) { return EngineHost.Controls.First(c => c.Text == text).Enabled; }

	[Fact]
	public void ShopIconSellsItemsForCoinsAndGreysWhatCannotBeAfforded()
	{
		Harness.Start("menu");
		// The banner is gone while the shop is open and is back on the main menu.
		Assert.NotNull(AdMob.banner);
		Harness.Click("shop");
		Assert.Null(AdMob.banner);
		Assert.True(Harness.Has("COINS: " + Constants.StartingCoins));
		Harness.Click("HEALTH PACK x 20");
		Harness.Click("INSTANT REVIVE x 20");
		Harness.Click("HEALTH PACK x 20");
		// After two packs and a revive, what is left is below the double score price, so that item
		// is greyed.
		Assert.False(Enabled("DOUBLE SCORE"));
		Assert.Equal(Constants.StartingCoins - 2 * Shop().healthPackPrice - Shop().instaRevivePrice, Coins());
		Harness.Restart();
		// Each pack click adds DefaultHealthPackBuy, so two clicks saved twice that amount.
		Assert.Equal(2 * Constants.DefaultHealthPackBuy, PlayerPrefs.GetInt(Strings.PKeyHealthPack));
		Assert.Equal(Constants.DefaultInstaReviveBuy, PlayerPrefs.GetInt(Strings.PKeyInstantRevive));
		// Coins are set to exactly the price: buying leaves 0, so afterwards even the health pack
		// is greyed.
		PlayerPrefs.SetInt(Strings.PKeyCoins, Shop().doubleScorePrice);
		Harness.Click("shop");
		Harness.Click("DOUBLE SCORE");
		Assert.Equal(1, PlayerPrefs.GetInt(Strings.PKeyDoubleScore));
		Assert.True(Harness.Has("OWNED"));
		Assert.False(Enabled("DOUBLE SCORE"));
		Assert.False(Enabled("HEALTH PACK x 20"));
		Harness.Click("BACK");
		Assert.True(Harness.Has("SINGLE PLAY"));
		Assert.NotNull(AdMob.banner);
	}

	[Fact]
	public void BuyScreenShowsTheUnpaidOutcomeAndEscapeGoesBackAsOKAndBACKDo()
	{
		Harness.Start("menu");
		Harness.Click("shop");
		Harness.Click("BUY COINS");
		Assert.True(Harness.Has("REMOVE ADS"));
		Harness.Click("10000 COINS");
		// An unpaid purchase shows its outcome and keeps the coins.
		Assert.True(Harness.Has("PURCHASE FAILED: NOT PAID"));
		Assert.Equal(PurchaseState.Outcome, Shop().purchaseState);
		Assert.Equal(Constants.StartingCoins, Coins());
		// Escape on the outcome returns to Buy, as OK does; after that, Escape goes from Buy to
		// Shop with the banner still hidden, and from Shop to the main menu with the banner shown.
		Harness.Key(KeyCode.Escape);
		Assert.Equal(MenuState.Buy, MenuManager.me.menuState);
		Assert.True(Harness.Has("REMOVE ADS"));
		Harness.Click("REMOVE ADS");
		Harness.Click("OK");
		Assert.True(Harness.Has("REMOVE ADS"));
		Harness.Key(KeyCode.Escape);
		Assert.Equal(MenuState.Shop, MenuManager.me.menuState);
		Assert.Null(AdMob.banner);
		Harness.Key(KeyCode.Escape);
		Assert.True(Harness.Has("SINGLE PLAY"));
		Assert.NotNull(AdMob.banner);
		// REMOVE ADS was never paid for, so its key stays 0.
		Assert.Equal(0, PlayerPrefs.GetInt(Strings.PKeyRemoveAds));
	}

	[Fact]
	public void ComingBackAfterADayAddsTheRewardOnceAndShowsIt()
	{
		Harness.Start("menu");
		Assert.False(Harness.Has("OK"));
		// Moves the last-notification time back one day before the next boot.
		PlayerPrefs.SetInt(Strings.PKeyLastNotification, PlayerPrefs.GetInt(Strings.PKeyLastNotification) - Constants.NotificationDelayOneDay);
		Harness.Restart();
		Assert.True(Harness.Has("+" + Constants.NotificationOneDayReward + " COINS"));
		Assert.Equal(Constants.StartingCoins + Constants.NotificationOneDayReward, Coins());
		Harness.Click("OK");
		Harness.Run(0.1f);
		Assert.False(Harness.Has("OK"));
		// A second boot pays nothing more and shows no notice.
		Harness.Restart();
		Assert.False(Harness.Has("OK"));
		Assert.Equal(Constants.StartingCoins + Constants.NotificationOneDayReward, Coins());
	}

	[Fact]
	public void RewardIsTheLongestDelayPassedAndNotificationsAreReplaced()
	{
		Harness.Start("menu");
		int day = Constants.NotificationDelayOneDay;
		// Each row holds the extra age and the reward it should give: under a day pays nothing, 3
		// days pays the three-day reward, and 13 days pays the one-week reward.
		int[,] cases = {
			{day - 60, 0}, {day, Constants.NotificationOneDayReward}, {3 * day, Constants.NotificationThreeDaysReward},
			{13 * day, Constants.NotificationOneWeekReward}, {14 * day, Constants.NotificationTwoWeeksReward},
			{400 * day, Constants.NotificationOneMonthReward}
		};
		string[] ids = null;
		for(int i = 0; i < cases.GetLength(0); i++)
		{
			string[] old = PlayerPrefs.GetString(Strings.PKeyNotificationID).Split(',');
			int coins = Coins();
			PlayerPrefs.SetInt(Strings.PKeyLastNotification, PlayerPrefs.GetInt(Strings.PKeyLastNotification) - cases[i, 0]);
			// Init is called directly, and each call must cancel every notification that was
			// scheduled before it.
			NotificationManager.Init(null);
			Assert.Equal(coins + cases[i, 1], Coins());
			ids = PlayerPrefs.GetString(Strings.PKeyNotificationID).Split(',');
			Assert.DoesNotContain(EtceteraAndroid.notifications, n => old.Contains(n.id.ToString()));
		}
		var kept = EtceteraAndroid.notifications.Where(n => ids.Contains(n.id.ToString())).ToList();
		// The last call leaves five notifications, from one day to one month in order, each with a
		// title from NotificationTitles.
		Assert.Equal(new[] { Strings.NotificationOneDayID, Strings.NotificationThreeDaysID, Strings.NotificationOneWeekID, Strings.NotificationTwoWeeksID, Strings.NotificationOneMonthID }, kept.Select(n => n.extraData));
		Assert.All(kept, n => Assert.Contains(n.title, Strings.NotificationTitles));
	}

	[Fact]
	public void StorePurchaseIsGrantedOnlyWhenPaid()
	{
		Harness.Start("menu");
		Harness.Click("shop");
		Harness.Click("BUY COINS");
		Harness.Click("50000 COINS");
		// Without PayNext, the 50000 coins are not granted.
		Assert.Equal(Constants.StartingCoins, Coins());
		Harness.Click("OK");
		Store.PayNext("coins_50000");
		Harness.Click("50000 COINS");
		Assert.True(Harness.Has("PURCHASE COMPLETED"));
		Assert.Equal(Constants.StartingCoins + 50000, Coins());
		Harness.Click("OK");
		Store.PayNext("remove_ads");
		Harness.Click("REMOVE ADS");
		// The paid remove-ads purchase is saved and its button is greyed; back on the main menu
		// there is no banner.
		Assert.True(Shop().removeAds);
		Assert.Equal(1, PlayerPrefs.GetInt(Strings.PKeyRemoveAds));
		Harness.Click("OK");
		Assert.False(Enabled("REMOVE ADS"));
		Harness.Click("BACK");
		Harness.Click("BACK");
		Assert.Null(AdMob.banner);
	}
}
