/*
 * Checks ad display and the two ways of removing ads, with game money and through purchases, by
 * looking for ad lines in captured logs. Banner and Inter are the log prefixes for the two ad
 * units, followed by words such as "shown", "loaded" or "hidden". The tests set money or purchase
 * outcomes, run menu commands, then call Start to check that ad removal and money were kept and
 * that no "Mobile Ads" line is logged once both ads are removed.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    const string Banner = "banner YOUR_BANNER_AD_UNIT_ID ", Inter = "interstitial YOUR_INTERSTITIAL_AD_UNIT_ID ";

    [Fact]
    public void AdsShowAtStartAndBackInTheMenu_TheBannerHidesWhenARaceStarts()
    {
        using (var g = new Game())
        {
            // The Tutorial pref is set to 0 before Start, and that Start must show the banner and
            // load the interstitial.
            PlayerPrefs.SetInt("Tutorial", 0);
            var log = g.Log(g.Start);
            Assert.Contains(Banner + "shown", log);
            Assert.Contains(Inter + "loaded", log);
            // Starting the engine in a race hides the banner. Returning to the menu shows the
            // banner and the interstitial.
            log = g.Log(() => g.Do("MainMenuControl StartQuickRace", "wait 3", "PlayerCar StartEngine", "wait 10"));
            Assert.Contains(Banner + "hidden", log);
            log = g.Log(() => g.Do("FinishLine returnMainMenu", "wait 3"));
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.Contains(Banner + "shown", log);
            Assert.Contains(Inter + "shown", log);
        }
    }

    [Fact]
    public void RemoveAdsWithGameMoneyTakesTheMoneyAndNoAdComesAfterARestart()
    {
        using (var g = new Game())
        {
            // 1600000 - 500000 for the banner - 1000000 for the interstitial leaves 100000.
            g.gc.playerMoney = 1600000;
            g.gc.SavePlayerData();
            g.Start();
            var m = g.gc.mainMenuControl;
            var log = g.Log(() => g.Do("MainMenuControl RemoveBannerButton"));
            Assert.Contains(Banner + "hidden", log);
            Assert.False(m.removeBanner.interactable);
            g.Do("MainMenuControl RemoveInterButton");
            Assert.False(m.removeInter.interactable);
            Assert.Equal(100000, g.gc.playerMoney);
            log = g.Log(g.Start);
            m = g.gc.mainMenuControl;
            Assert.True(g.gc.hidebanner && g.gc.hideInter);
            Assert.Equal(100000, g.gc.playerMoney);
            Assert.False(m.removeBanner.interactable || m.removeInter.interactable || m.removeAds.interactable);
            Assert.DoesNotContain("Mobile Ads", log);
        }
    }

    [Theory]
    [InlineData(499999, false, false)]
    [InlineData(500000, true, false)]
    [InlineData(1000000, true, true)]
    public void RemoveAds_ButtonsOpenAtTheirThresholds(int money, bool banner, bool inter)
    {
        using (var g = new Game())
        {
            g.gc.playerMoney = money;
            g.gc.SavePlayerData();
            g.Start();
            Assert.Equal(banner, g.gc.mainMenuControl.removeBanner.interactable);
            Assert.Equal(inter, g.gc.mainMenuControl.removeInter.interactable);
        }
    }

    [Fact]
    public void StoreEnablesItsButtons_UnpaidBuysNothing_PaidMoneyAndAdRemovalStay()
    {
        using (var g = new Game())
        {
            var m = g.gc.mainMenuControl;
            Assert.True(m.addMoney.interactable && m.removeAds.interactable);
            // Unpaid purchases change nothing: the money stays 5000 and both ads stay.
            g.Do("MainMenuControl PurchaseMoney", "MainMenuControl PurchaseRemoveAds");
            Assert.Equal(5000, g.gc.playerMoney);
            Assert.False(g.gc.hidebanner || g.gc.hideInter);
            string log;
            // standInPays is true only inside the try. The finally resets it even if the commands
            // throw, so later tests see unpaid purchases.
            UnityPurchasing.standInPays = true;
            try { log = g.Log(() => g.Do("MainMenuControl PurchaseMoney", "MainMenuControl PurchaseRemoveAds")); }
            finally { UnityPurchasing.standInPays = false; }
            Assert.Contains(Banner + "hidden", log);
            Assert.False(m.removeAds.interactable);
            log = g.Log(g.Start);
            m = g.gc.mainMenuControl;
            // The paid money pack adds 500000 (5000 + 500000 = 505000) and counts as earned. Ad
            // removal is kept, and the money button stays usable.
            Assert.Equal(505000, g.gc.playerMoney);
            Assert.Equal(500000, g.gc.totalmoneyEarned);
            Assert.True(g.gc.hidebanner && g.gc.hideInter);
            Assert.True(m.addMoney.interactable);
            Assert.False(m.removeAds.interactable);
            Assert.DoesNotContain("Mobile Ads", log);
        }
    }
}
