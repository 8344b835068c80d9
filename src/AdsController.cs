/*
 * Runs the game's ads through the Heyzap SDK: a bottom banner, interstitials after game overs, and
 * a rewarded video that credits coins. Start launches the SDK, shows the banner, starts a timer
 * that retries the banner until one loads, and prefetches a rewarded video. Both ad gates compare
 * gameController.GamesPlayed with the game number recorded at the last showing. isAdsOn is checked
 * before any Heyzap ad is shown, and DiasbleAds clears it and removes the banner.
 */
using Heyzap;
using UnityEngine;
using UnityEngine.UI;

public class AdsController : MonoBehaviour
{
	public string Hayzap_key;
	public bool isAdsOn;
	public GameObject TapdaqInst;
	public bool enabledTapdaq;

	public int GamesToRewardedVideo;
	public int GameoversToAds;
	public int CoinsReward;
	public MenuController menuController;
	public GameController gameController;
	int lastGameNumberRewarded;
	int lastGameNumberGameoverads;
	bool tapdaqShown;

	bool isBannerShown;

	void Start ()
	{
		HeyzapAds.Start (Hayzap_key, 0);
		ShowBanner ();

		// Retries go through ShowBanner, so they still obey isAdsOn; isBannerShown is set only by
		// the banner's loaded callback.
		StartCoroutine (
			Timer.Start (30f, true, () => {
				if (!isBannerShown)
				{
					ShowBanner();
				}
			})
		);

		// Prefetching lets the first OnShowRewardedVideo call find an ad ready; when none is
		// ready, that call only fetches again.
		Heyzap.HZIncentivizedAd.Fetch ();
		if (enabledTapdaq)
			Tapdaq.hasInterstitialsAvailableForOrientation += OnTapdaqInterstitialReady;
	}

	public void OnTapdaqInterstitialReady (string orientation)
	{
		// The flag and the unsubscribe together limit Tapdaq to one interstitial for this
		// component.
		if (!tapdaqShown)
		{
			tapdaqShown = true;
			Tapdaq.ShowInterstitial();
			Tapdaq.hasInterstitialsAvailableForOrientation -= OnTapdaqInterstitialReady;
		}
	}

	public void ShowHeyzapTest ()
	{
		HeyzapAds.ShowMediationTestSuite ();
	}

    public void ShowBanner()
    {
        if (!isAdsOn)
            return;

        HZBannerShowOptions showOptions = new HZBannerShowOptions();
        showOptions.Position = "bottom";
        HZBannerAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            // A banner that finishes loading after DiasbleAds is destroyed at once rather than
            // counted as shown.
            if (adState == "loaded") {
                if (!isAdsOn)
                {
                    HZBannerAd.Destroy();
                }
                else
                {
                    isBannerShown = true;
                }
            }
        };
        HZBannerAd.SetDisplayListener(listener);
        HZBannerAd.ShowWithOptions(showOptions);
    }

	public void PrepareGameoverAds()
	{
	}

	public void ShowGameoverAds()
	{
		if (!isAdsOn)
			return;
		if (!CheckGameoverAdsAviable ())
			return;
		HZInterstitialAd.Show ();
		lastGameNumberGameoverads = gameController.GamesPlayed;
	}

	public bool CheckGameoverAdsAviable()
	{
		if (gameController.GamesPlayed <= 0)
			return false;
		// With GameoversToAds 3 and the last value 0, games 1 and 2 return false and game 3
		// returns true; after that showing, the next one is allowed at game 6.
		if ((gameController.GamesPlayed-lastGameNumberGameoverads) < GameoversToAds)
			return false;
		return true;
	}

	public bool CheckRewardedVideoAviable()
	{
		if (gameController.GamesPlayed <= 0)
			return false;
		if ((gameController.GamesPlayed-lastGameNumberRewarded) < GamesToRewardedVideo)
			return false;
		return true;
	}

	public void OnShowRewardedVideo()
	{
		if (Heyzap.HZIncentivizedAd.IsAvailable())
		{
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
				if (adState.Equals("incentivized_result_complete")) {
					GivePlayerRevardForVideo();
				}
				if (adState.Equals("incentivized_result_incomplete")) {
				}
			};
			HZIncentivizedAd.SetDisplayListener(listener);
			HZIncentivizedAd.Show();
		}
		else
		{
			HZIncentivizedAd.Fetch();
		}
	}

	public void GivePlayerRevardForVideo ()
	{
		menuController.TotalCoinsCount += CoinsReward;
		PlayerPrefs.SetInt (GameController.PREFS_COINS_COUNT, menuController.TotalCoinsCount);
		PlayerPrefs.Save ();
		menuController.ShowRewardPanel ();
		// Recording the current game in both counters restarts both gaps, so a completed video
		// also delays the next game-over interstitial.
		lastGameNumberRewarded = gameController.GamesPlayed;
		lastGameNumberGameoverads = gameController.GamesPlayed;
	}

	public void DiasbleAds()
	{
		isAdsOn = false;
		HZBannerAd.Destroy ();
        isBannerShown = false;
	}
}
