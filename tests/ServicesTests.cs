/*
 * Drives the scene through Play by tapping buttons and running frames, then checks the ad,
 * purchase, leaderboard and share services by matching lines in the captured console output.
 * Play.Launch clears that output, so each count covers one test only.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ServicesTests
{
    static string Printed => Play.Printed.ToString();
    /// <summary>
    /// Counts literal occurrences of a printed line; Regex.Escape keeps dots, colons and brackets
    /// from acting as pattern syntax.
    /// </summary>
    static int Count(string line) => Regex.Matches(Printed, Regex.Escape(line)).Count;

    static void PlayAGame(Scene s)
    {
        // Taps restart if that tap goes through, otherwise start, so one helper plays the first
        // game of a launch and every later one.
        if (!s.Click("btn_restart")) s.Click("btn_start");
        Play.UntilGameOver(s);
    }

    [Fact]
    public void AdsStartWithABannerAndTapdaqShowsOncePerSession()
    {
        var s = Play.Launch();
        // One hundred frames lets the startup ad calls run; the banner and the other service's
        // interstitial are each expected exactly once.
        Engine.Frames(100);
        Assert.Contains("Heyzap: started", Printed);
        Assert.Equal(1, Count("Heyzap: banner shown at bottom"));
        Assert.Equal(1, Count("Tapdaq: interstitial shown"));
        s.Click("btn_settings");
        Engine.Frames(30);
        s.Click("btn_heyzap_test");
        Assert.Contains("Heyzap: mediation test suite shown", Printed);
    }

    [Fact]
    public void AnInterstitialFollowsEveryThirdGameOver()
    {
        // Game overs 1 to 6 give interstitial counts 0, 0, 1, 1, 1, 2, so one shows only after the
        // third and sixth game over.
        var s = Play.Launch(seed: 3);
        PlayAGame(s);
        PlayAGame(s);
        Assert.Equal(0, Count("Heyzap: interstitial shown"));
        PlayAGame(s);
        Assert.Equal(1, Count("Heyzap: interstitial shown"));
        PlayAGame(s);
        PlayAGame(s);
        Assert.Equal(1, Count("Heyzap: interstitial shown"));
        PlayAGame(s);
        Assert.Equal(2, Count("Heyzap: interstitial shown"));
    }

    [Fact]
    public void TheRewardedVideoPaysCoinsAndResetsBothCounters()
    {
        var s = Play.Launch(seed: 3);
        // Ten coins are stored first; the reward is checked as the balance read just before the
        // tap plus 25.
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, 10);
        PlayAGame(s);
        Assert.False(s.Menu.btnRevardedVideo.activeSelf);
        PlayAGame(s);
        int coins = PlayerPrefs.GetInt(GameController.PREFS_COINS_COUNT);
        s.Click("btn_rewarded_video");
        Assert.Contains("Heyzap: rewarded video shown", Printed);
        Assert.Equal(coins + 25, PlayerPrefs.GetInt(GameController.PREFS_COINS_COUNT));
        Assert.Equal((coins + 25).ToString(), s.Menu.labelCoinsCount.text);
        Assert.True(s.Menu.panelReward.activeSelf && s.Menu.reward.isPlaying);
        Assert.False(s.Menu.btnRevardedVideo.activeSelf);

        // A third game over would otherwise bring an interstitial; none shows and the button stays
        // hidden, so the reward reset both counters.
        PlayAGame(s);
        Assert.False(s.Menu.btnRevardedVideo.activeSelf);
        Assert.Equal(0, Count("Heyzap: interstitial shown"));
        s.Click("btn_rewarded_video");
        Assert.Equal(1, Count("Heyzap: rewarded video shown"));
    }

    [Fact]
    public void TheNoAdsPurchaseAnswersUnpaidAndAdsStayOn()
    {
        var s = Play.Launch();
        // Buying once through the controller and once through the button gives two unpaid answers;
        // ads, banner and stored flag stay unchanged.
        s.Native.OnBuyNoadsClick();
        Engine.Frames(5);
        Assert.Contains("Billing: products listed: noads", Printed);
        Assert.Equal(1, Count("Billing: purchase of noads: not paid"));
        s.Click("btn_noads");
        Engine.Frames(2);
        Assert.Equal(2, Count("Billing: purchase of noads: not paid"));
        Assert.True(s.Ads.isAdsOn);
        Assert.DoesNotContain("Heyzap: banner removed", Printed);
        Assert.Equal(0, PlayerPrefs.GetInt(NativeStuffController.PREFS_NOADS_BOUGHT));
    }

    [Fact]
    public void APaidPurchaseOrAnOwnedProductTurnsAdsOffAndTheNextLaunchStartsWithout()
    {
        // The paid flag is static state outside the scene, so finally clears it even when an
        // assertion fails.
        try
        {
            var s = Play.Launch();
            AndroidInAppPurchaseManager.SetPaid("noads", true);
            s.Click("btn_noads");
            Engine.Frames(2);
            Assert.Contains("Billing: purchase of noads: paid", Printed);
            Assert.False(s.Ads.isAdsOn);
            Assert.Contains("Heyzap: banner removed", Printed);

            AndroidInAppPurchaseManager.SetPaid("noads", false);
            // Without a fresh install the stored preference alone keeps ads off, though the
            // product is no longer paid.
            s = Play.Launch(freshInstall: false);
            Assert.False(s.Ads.isAdsOn);
            Assert.DoesNotContain("Heyzap: banner shown", Printed);
            PlayAGame(s);
            PlayAGame(s);
            PlayAGame(s);
            Assert.DoesNotContain("Heyzap: interstitial shown", Printed);

            AndroidInAppPurchaseManager.SetPaid("noads", true);
            // A fresh install wipes preferences, so ads start on; within two frames the owned
            // product turns them off and stores 1.
            s = Play.Launch();
            Assert.True(s.Ads.isAdsOn);
            Engine.Frames(2);
            Assert.False(s.Ads.isAdsOn);
            Assert.Equal(1, PlayerPrefs.GetInt(NativeStuffController.PREFS_NOADS_BOUGHT));
        }
        finally
        {
            AndroidInAppPurchaseManager.SetPaid("noads", false);
        }
    }

    sealed class SignedOut : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback(false);
        public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    }

    [Fact]
    public void TheLeaderboardShowsWhenSignedInAndATapSignsInOtherwise()
    {
        var s = Play.Launch();
        Assert.Contains("Play Games: signed in", Printed);
        s.Click("btn_leaderboard");
        Assert.Equal(1, Count("Play Games: leaderboard leaderboard_best shown"));

        // While signed out, the first tap brings a sign-in line instead of the leaderboard; the
        // next tap shows it.
        Social.Active = new SignedOut();
        s.Click("btn_leaderboard");
        Assert.Equal(1, Count("Play Games: leaderboard leaderboard_best shown"));
        Assert.Equal(2, Count("Play Games: signed in"));
        s.Click("btn_leaderboard");
        Assert.Equal(2, Count("Play Games: leaderboard leaderboard_best shown"));
    }

    [Fact]
    public void ShareSendsTheScoreWithAScreenshotAndTheLinksOpen()
    {
        var s = Play.Round(seed: 2);
        Play.UntilGameOver(s);
        s.Click("btn_share_score");
        // The expected share text joins the final score and store link and ends with the
        // screenshot size.
        Assert.Contains("Share: Share: Wow! I Just Scored " + GameController.Score + " in " + s.Native.StoreURL + " [screenshot 720x1280]", Printed);

        s.Click("btn_home");
        Engine.Frames(40);
        s.Click("btn_rate");
        Assert.Contains("OpenURL: " + s.Native.StoreURL, Printed);
        s.Click("btn_facebook");
        Assert.Contains("OpenURL: https://www.facebook.com/", Printed);
    }
}
