/*
 * Checks the purchase window and the ads through look and the saved data. One test buys with no
 * approval and finds nothing bought. Another approves through StandInStore.ApproveNextPurchase and
 * checks that the ads stay gone, even in a new run. The others check where the window opens and
 * how the banner and interstitials show across pause-and-restart cycles of level 1.
 */
namespace Tests;

using UnityEngine.Purchasing;
using Xunit;
using Assert = Xunit.Assert;

public class PurchaseTests
{
    [Fact]
    public void TheStoreDeclinesABuyFromTheWindowAndRestoreFindsNothing()
    {
        var play = new Play();
        play.run("press IAP_show");
        var window = play.look();
        Assert.Contains(" IAPWindow", window);
        Assert.Contains("[IAPTitle] Remove ads", window);
        Assert.Contains("[IAPDescription] Removes every ad from the game, for good.", window);
        Assert.Contains("[IAPPrice_0] $0.99", window);
        Assert.Contains("[IAPPrice_4] $9.99", window);

        // With no approval set up, buying product 2 leaves the ad removal unbought, restore buys
        // nothing, and the window ends closed.
        play.run("press IAP_buy 2", "press IAP_restore");
        Assert.DoesNotContain("IAPWindow", play.look());
        Assert.False(play.app.m_datas.m_removeAdPurchased);
        Assert.True(play.app.m_IAPShowButton.gameObject.activeSelf);

        // Both the close button and escape close the window.
        play.run("press IAP_show", "press IAP_close");
        Assert.DoesNotContain("IAPWindow", play.look());
        play.run("press IAP_show", "key escape");
        Assert.DoesNotContain("IAPWindow", play.look());
        Assert.False(play.restart().app.m_datas.m_removeAdPurchased);
    }

    [Fact]
    public void ThePauseWindowOpensThePurchaseWindowAndAMatchWithoutItDoesNot()
    {
        var play = new Play();
        play.run("press setPlayer1Hero 0", "press continueWithHero", "wait 1", "tap level 1", "wait 1", "press IAP_show");
        // During play the button opens nothing; the window opens from the pause menu.
        Assert.DoesNotContain("IAPWindow", play.look());
        play.run("press GameUI_pauseButtonClick", "press IAP_show");
        Assert.Contains(" IAPWindow", play.look());
    }

    [Fact]
    public void AnApprovedPurchaseRemovesTheAdsForGood()
    {
        var play = new Play();
        // The approval is set up before the buy it is meant for.
        StandInStore.ApproveNextPurchase();
        play.run("press IAP_show", "press IAP_buy 0");
        Assert.True(play.app.m_datas.m_removeAdPurchased);
        Assert.False(play.app.m_IAPShowButton.gameObject.activeSelf);

        // Deleting progress keeps the purchase.
        play.run("press showOptionMenu", "press Main_showDeleteConfirm", "press Main_confirmDelete");
        Assert.True(play.app.m_datas.m_removeAdPurchased);

        // A new run reads the purchase from the save: no purchase button, no banner, no
        // interstitial, and the pause and result windows without their ad.
        play = play.restart();
        Assert.False(play.app.m_IAPShowButton.gameObject.activeSelf);
        play.run("press setPlayer1Hero 0", "press continueWithHero", "wait 3");
        Assert.Contains("banner: hidden", play.look());
        play.run("tap level 1", "wait 1");
        // Five more starts through pause and restart, six with the first; without the purchase,
        // start 4 would bring an interstitial.
        for (int start = 2; start <= 6; ++start) play.run("press GameUI_pauseButtonClick", "press GameUI_restartButtonClick");
        play.run("press GameUI_pauseButtonClick");
        // The trailing newline makes the state name end here, so a longer state name that begins
        // with single_pause_in would not match.
        Assert.Contains("menu animator: single_pause_in\n", play.look());
        Assert.DoesNotContain("[PauseMenu_iap]", play.look());
        Assert.Contains("banner: hidden, interstitials shown: 0", play.look());
        play.run("press GameUI_resumeButtonClick");
        play.app.GameUI_showResult(2, 0);   // what Game calls when the level ends
        Assert.Contains("menu animator: single_result_in\n", play.look());
    }

    [Fact]
    public void TheBannerShowsOnTheMapTheTwoPlayerSetupAndPauseAndAnInterstitialComesEveryFewStarts()
    {
        var play = new Play();
        Assert.Contains("banner: hidden", play.look());
        play.run("press Multi_showConfig");
        Assert.Contains("banner: shown", play.look());
        play.run("key escape");
        Assert.Contains("banner: hidden", play.look());

        play.run("press setPlayer1Hero 0", "press continueWithHero", "wait 3");
        Assert.Contains("banner: shown", play.look());
        play.run("tap level 1", "wait 1");
        // A match start hides the banner; pausing shows it again, with the iap pause animation.
        Assert.Contains("banner: hidden, interstitials shown: 0", play.look());
        play.run("press GameUI_pauseButtonClick");
        Assert.Contains("menu animator: single_pause_iap_in\n", play.look());
        Assert.Contains("banner: shown", play.look());

        // Starts 2 and 3 show nothing, 4 shows one, then 5 and 6 nothing and 7 the next.
        var expected = new[] { 0, 0, 1, 1, 1, 2 };
        // Each pass is one more start of level 1 through pause and restart; the first pass is
        // start 2, since tapping level 1 was start 1.
        foreach (int count in expected)
        {
            play.run("press GameUI_pauseButtonClick", "press GameUI_restartButtonClick", "wait 1");
            Assert.Contains("banner: hidden, interstitials shown: " + count, play.look());
        }
    }
}
