/*
 * Tests when an interstitial ad follows failed runs. AdManager.Instance.shown serves as the log of
 * ads shown and FB.loggedEvents as the log of analytics events. The fails helper repeats a fail
 * and a retry to build up the count.
 */
using System;
using Facebook.Unity;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>Results each a walk off the board, then a retry.</summary>
    static void fails(int count)
    {
        for (int i = 0; i < count; i++)
        {
            walkOff("Canvas/Ready/Start");
            run("click Canvas/Result/Controller/Retry", "wait 0.2");
        }
    }

    [Fact]
    public void InterstitialsAreCountedPastStageZeroAndSkippedWithoutAds()
    {
        start();
        // Runs on stage 0 never lead to an interstitial, however many of them fail.
        run("click Canvas/Lobby/Start", "wait 6", "click Canvas/Result/Controller/Retry", "wait 0.2");
        fails(2);
        Assert.Empty(AdManager.Instance.shown);

        game.ClearedStages = 0;
        game.selectStage(1);
        // On stage 1, two fails show nothing, and the third shows one interstitial and logs
        // IS_Show.
        fails(2);
        Assert.Empty(AdManager.Instance.shown);
        fails(1);
        Assert.Equal(new[] { "interstitial" }, AdManager.Instance.shown);
        Assert.Contains("IS_Show", FB.loggedEvents);

        // A future noAdsEndTime, and then IsNoAds, each keep the ad away for three more fails, so
        // the log keeps its single entry.
        game.thirdPartyManager.noAdsEndTime = DateTime.Now.AddDays(1);
        fails(3);
        game.thirdPartyManager.noAdsEndTime = DateTime.MinValue;
        game.thirdPartyManager.IsNoAds = true;
        fails(3);
        Assert.Single(AdManager.Instance.shown);
    }
}
