// The shop with gems; gems for money and videos, interstitials and analytics.
using System.Linq;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

public class ShopAndStoreTests : ProgressTest
{
	/// <summary>
	/// Reads the Data values of one recorded analytics event for the given keys, in key order, so a
	/// whole row can be compared with one Assert.Equal.
	/// </summary>
	static object[] Fields(int analyticsEvent, params string[] keys)
	{
		return keys.Select(k => Analytics.Events[analyticsEvent].Data[k]).ToArray();
	}

	[Fact]
	public void ShopSellsItemsForGemsThroughTheConfirmationWindow()
	{
		ShopUIController shop = Shop();
		ConfirmationWindow window = shop.confirmationWindow;
		Game.AddCurrency(20000);

		// Opening the shop records shopOpened with the 20000 gems then held, and item 0's
		// confirmation shows Elixir at 5000.
		shop.OpenShop();
		shop.ShowItemConfirmation(0);
		Assert.True(shop.shopPanel.activeSelf && Game.Shop);
		Assert.Equal(("Elixir", "5000"), (window.itemTitle.text, window.itemPrice.text));
		window.BuyItem();

		// 20000 minus 5000 leaves 15000, the elixir takes 5 lives to 10, and the window closes
		// itself after the purchase.
		Assert.Equal((10, 15000), (Game.GetLives(), Game.GetCurrency()));
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(new[] { "shopOpened", "itemPurchase" }, Analytics.Events.Select(e => e.Name));
		Assert.Equal(20000, Analytics.Events[0].Data["currency"]);
		Assert.Equal(new object[] { "elixir", 10, 15000 }, Fields(1, "item", "livesLeft", "currencyLeft"));
		// The gem panel is scaled to 1.2 at once on the purchase and is back at 1 within 40
		// frames, about two thirds of a second.
		Assert.Equal(1.2f, shop.currencyPanel.localScale.x, 3);
		Frames(40);
		Assert.Equal(1f, shop.currencyPanel.localScale.x, 3);
		shop.CloseShop();
		Assert.False(Game.Shop);
	}

	[Theory]
	[InlineData(0, 4999, false)]
	[InlineData(0, 5000, true)]
	[InlineData(1, 50000, true)]
	[InlineData(2, 9999, false)]
	[InlineData(2, 10000, true)]
	[InlineData(-1, 99999, false)]
	public void BuyingAnItemNeedsItsPriceInGemsAndAKnownId(int index, int gems, bool bought)
	{
		// Item 0 costs 5000, item 1 costs 50000 and item 2 costs 10000, so each case sits one gem
		// under the price or right at it; index -1 is an item with an unknown id and a price of 1,
		// refused even with 99999 gems.
		Game.AddCurrency(gems);
		GameItem item = index < 0 ? new GameItem("Other", 1, "other", "1") : Game.GetGameItems(index);

		Assert.Equal(bought, Game.BuyItem(item));

		// The price string is parsed only for bought items, because a refused purchase must leave
		// every gem in place.
		int price = bought ? int.Parse(item.Price) : 0;
		Assert.Equal(gems - price, Game.GetCurrency());
		// Only the bought item's effect shows: the elixir adds 5 lives, item 1 sets UnlimitedLives
		// and item 2 adds one shield scroll.
		Assert.Equal(5 + (bought && index == 0 ? 5 : 0), Game.GetLives());
		Assert.Equal(bought && index == 1, Game.UnlimitedLives);
		Assert.Equal(bought && index == 2 ? 1 : 0, Game.ShieldCount);
	}

	[Theory]
	[InlineData(1, 0, "Use Divine Shield scroll?")]
	[InlineData(0, 10000, "Buy Divine Shield scroll?")]
	[InlineData(0, 9999, null)]
	public void ShieldButtonUsesAScrollOrBuysOneInTheLevel(int scrolls, int gems, string title)
	{
		// Each scroll is bought with exactly 10000 added gems, so the count is back to 0 before
		// the case's own gems are added.
		Game.AddCurrency(10000 * scrolls);
		for (int i = 0; i < scrolls; i++) Game.BuyItem(Game.GetGameItems(2));
		Game.AddCurrency(gems);
		GameObject hud = Make("HUD", null, typeof(AudioSource), typeof(GameUIController));
		UseShieldButton button = Make("UseShield", hud.transform, typeof(UseShieldButton)).GetComponent<UseShieldButton>();
		button.title = Ui<Text>("Title", button.transform);
		button.buyShieldWindow = Make("BuyShield", hud.transform);
		hud.SetActive(true);
		button.gameObject.SetActive(true);

		// The button hides itself when there is no scroll and fewer than 10000 gems, so the third
		// case ends here.
		Assert.Equal(title != null, button.gameObject.activeSelf);
		if (title == null) return;
		Assert.Equal(title, button.title.text);
		// With a scroll UseShield uses it; without one it opens the buy window, and
		// BuyAndUseShield on the game UI then pays for a scroll and uses it.
		button.UseShield();
		Assert.Equal(scrolls == 0, button.buyShieldWindow.activeSelf);
		if (scrolls == 0) hud.GetComponent<GameUIController>().BuyAndUseShield(button.gameObject);

		Assert.True(Game.ShieldOn);
		// Expected gems: with one scroll 0 - 0 = 0, and with no scroll 10000 - 10000 = 0.
		Assert.Equal((0, gems - 10000 * (1 - scrolls)), (Game.ShieldCount, Game.GetCurrency()));
		Assert.False(button.gameObject.activeSelf);
	}

	[Fact]
	public void GemsAreBoughtThroughTheStoreAtItsPrices()
	{
		ShopUIController shop = Shop();
		// The store lists only gems_50000, so reward 1 takes the store's price and reward 2 keeps
		// its own text.
		AndroidInAppPurchaseManager.StoreProducts.Add(new GoogleProductTemplate { SKU = "gems_50000", title = "Gems", price = "0,99 €" });
		Frames(2); // the store answers the setup, then the product details
		Assert.Equal(("0,99 €", "$1.99"), (Game.GetCurrencyRewards(1).Price, Game.GetCurrencyRewards(2).Price));

		AndroidInAppPurchaseManager.PayPurchases = true;
		// The fade shows while the purchase is pending and hides when it ends.
		shop.BuyCurrency(1);
		Assert.True(shop.fade.activeSelf);
		Frames(2); // paid, then consumed

		// Product gems_50000 pays 50000 gems and also sets AdsRemoved, and Item is cleared once
		// the product is consumed.
		Assert.Equal(50000, Game.GetCurrency());
		Assert.True(Game.AdsRemoved);
		Assert.False(shop.fade.activeSelf);
		Assert.Null(Game.Item);
	}

	[Fact]
	public void APaidPurchaseAfterAResetOfTheDataPaysOnce()
	{
		ShopUIController shop = Shop();
		// The store is set up before the reset and again after it, and the purchase must still pay
		// 50000 once.
		Frames(2);
		Game.ResetUserData();
		Frames(2);

		AndroidInAppPurchaseManager.PayPurchases = true;
		shop.BuyCurrency(1);
		Frames(3);

		Assert.Equal(50000, Game.GetCurrency());
	}

	[Fact]
	public void AnUnpaidPurchaseHidesTheProgressAndPaysNothing()
	{
		ShopUIController shop = Shop();

		// Without PayPurchases the purchase is not paid; after three frames the fade is gone and
		// no gems or ad flag are given.
		shop.BuyCurrency(3);
		Frames(3);

		Assert.False(shop.fade.activeSelf);
		Assert.Equal(0, Game.GetCurrency());
		Assert.False(Game.AdsRemoved);
	}

	[Fact]
	public void AProductPaidButNotConsumedIsPaidAtTheNextStart()
	{
		AndroidInAppPurchaseManager.StoreProducts.Add(new GoogleProductTemplate { SKU = "gems_150000", title = "Gems", price = "$1.99" });
		// The product is owned before any frame runs, so the store setup consumes it and pays its
		// 150000 gems like a new purchase.
		AndroidInAppPurchaseManager.instance.inventory.purchases.Add(new GooglePurchaseTemplate { SKU = "gems_150000" });

		Frames(3); // setup, product details (the owned product is consumed), consumed

		Assert.Equal(150000, Game.GetCurrency());
		Assert.True(Game.AdsRemoved);
	}

	[Theory]
	[InlineData(true, ShowResult.Finished)]
	[InlineData(false, ShowResult.Finished)]
	[InlineData(true, ShowResult.Skipped)]
	public void AVideoAdInTheShopPaysGemsOrSaysThereAreNone(bool ready, ShowResult result)
	{
		ShopUIController shop = Shop();
		Make("UnityAds", null, typeof(UnityAdsManager)).SetActive(true);
		// SetReady fixes whether an ad is ready and what its show returns; only a ready ad that
		// finished pays.
		Advertisement.SetReady(ready, result);

		shop.ShowCurrencyConfirmation(0);
		// Currency reward 0 is the video ad worth 10000 gems.
		Assert.Equal(("Watch video ad", "Get 10000"), (shop.confirmationWindow.itemTitle.text, shop.confirmationWindow.itemPrice.text));
		shop.confirmationWindow.BuyItem();
		Frames(1); // the ad closes
		bool paid = ready && result == ShowResult.Finished;

		Assert.Equal(paid ? 10000 : 0, Game.GetCurrency());
		// Last is null when no message was shown, and each unpaid case shows "No videos
		// available".
		Assert.Equal(paid ? null : "No videos available", AndroidMessage.Last?.Title);
		Assert.Equal(paid, Analytics.Events.Any(e => e.Name == "videoAd" && (int)e.Data["currency"] == 10000));
		Assert.False(shop.confirmationWindow.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, false)]
	[InlineData(true, true)]
	[InlineData(false, true)]
	public void TheEndOfLivesPanelsVideoPaysGemsOrSaysThereAreNoneOnce(bool cached, bool afterReset)
	{
		Shop();
		// The reset runs before the panel's Start, so the video path after a reset is checked as
		// well.
		if (afterReset) Game.ResetUserData();
		// Caching at the ItemStore location makes the reward video available to the panel.
		if (cached) Chartboost.SetCached(CBLocation.ItemStore, true, 1);
		GameObject panel = Make("EndOfLives", null, typeof(Gameplay_EndOfLivesPanel));
		panel.SetActive(true);
		Frames(1); // Start caches the video

		panel.GetComponent<Gameplay_EndOfLivesPanel>().ShowRewardVideo();
		Frames(1);

		Assert.Equal(cached ? 10000 : 0, Game.GetCurrency());
		// There is one message when nothing is cached and none when the video pays, and the
		// listener volume must be back at 1 afterwards.
		Assert.Equal(cached ? 0 : 1, AndroidMessage.Shown.Count);
		Assert.Equal(cached, Analytics.Events.Any(e => e.Name == "videoAd" && (int)e.Data["currency"] == 10000));
		Assert.Equal(1f, AudioListener.volume);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, 2, false)]
	[InlineData(false, 3, true)]
	[InlineData(true, 3, false)]
	public void AnInterstitialComesEveryThirdLevelUnlessAdsAreRemoved(bool adsRemoved, int levels, bool shows)
	{
		Game.AdsRemoved = adsRemoved;
		// CacheInterstitial is called once per level; CheckAdsCounter is true after the third call
		// only when ads are kept, and a second check right after is false.
		for (int i = 0; i < levels; i++) Game.CacheInterstitial();

		Assert.Equal(shows, Game.CheckAdsCounter());
		Assert.False(Game.CheckAdsCounter());
	}

	[Fact]
	public void DeathVictoryAndVideoEventsReachAnalyticsWithTheirFields()
	{
		Game.FireDeathEvent("1_05_Level_5", true, new Vector3(1, 2, 0), "Werewolf", 4, 2.5f);
		Game.FireVictoryEvent("1_05_Level_5", 18, false, true, 95, 900, 9f);
		Game.FireVideoAdEvent(5, 1, 10000);

		var events = Analytics.Events;
		Assert.Equal(new[] { "gameOver", "levelCleared", "videoAd" }, events.Select(e => e.Name));
		// The keys are joined into one string, so their order counts as well as the set.
		Assert.Equal("scene position killer shieldUsed livesLeft gemsPerSecond", string.Join(" ", events[0].Data.Keys));
		Assert.Equal(new object[] { "Werewolf", 4, new Vector3(1, 2, 0) }, Fields(0, "killer", "livesLeft", "position"));
		Assert.Equal("scene soulsCollected allSouls shieldUsed timeSpent currencyGained gemsPerSecond", string.Join(" ", events[1].Data.Keys));
		Assert.Equal(new object[] { 18, 900, 9f }, Fields(1, "soulsCollected", "currencyGained", "gemsPerSecond"));
		Assert.Equal(new object[] { 5, 1, 10000 }, Fields(2, "livesLeft", "shieldsLeft", "currency"));
	}
}
