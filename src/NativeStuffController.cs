/*
 * Connects the game to Android platform services: Google Play Games sign-in, the leaderboard and
 * score reporting, an in-app purchase that removes ads, and screenshot sharing, plus store links.
 * Awake detects the platform and on Android starts sign-in and opens the billing store. Billing
 * setup then triggers product retrieval, which completes a purchase requested before the store
 * loaded and disables ads if the product is already owned. The ads-removed flag is kept in
 * PlayerPrefs and reapplied on every Awake. Platform-specific calls only act on Android.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class NativeStuffController : MonoBehaviour
{
    public string LeaderboardID;
    public string LeaderboardIDAndroid;

    public string PurcahseNoadsID;
    public string PurcahseNoadsIDAndroid;
    public string AndroidBase64Key;

    public MenuController menuController;
    public AdsController adsController;

	/// <summary>
	/// Stored as 1 once the no-ads product is bought or found owned; any value above 0 disables ads
	/// at start-up.
	/// </summary>
	public static string PREFS_NOADS_BOUGHT = "GameCenterController_NoadsBought";

    public string StoreURL;

    private bool isIOS;
    private bool isAndroid;

    /// <summary>
    /// Set while a Play Games sign-in is in flight, so repeated calls to
    /// AndroidGamecenterAuthenticate do not start a second one.
    /// </summary>
    private bool mAuthenticating = false;

    void Awake()
    {
		isIOS     = Application.platform == RuntimePlatform.IPhonePlayer;
		isAndroid = Application.platform == RuntimePlatform.Android;

        if (isAndroid) 
		{
			AndroidGamecenterAuthenticate();

			// The product and both handlers are registered before loadStore starts the billing
			// connection.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(PurcahseNoadsIDAndroid);
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchasedAndroid;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnectedAndroid;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(AndroidBase64Key);
		}

        if (PlayerPrefs.GetInt(PREFS_NOADS_BOUGHT, 0) > 0) {
			adsController.DiasbleAds();
		}
    }

	/// <summary>
	/// Set when the player taps buy before the inventory is loaded; OnRetriveProductsFinisedAndroid
	/// then issues the purchase and clears it.
	/// </summary>
	private bool isBuyingNoads = false;
	private bool isRestoing = false;

    private void OnBillingConnectedAndroid(BillingResult result)
    {
		// Unsubscribes itself, so only the first billing-setup result is handled.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnectedAndroid;
		
		if(result.isSuccess) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			// The handler for retrieved product details is attached only on success, and it also
			// detaches after its first call.
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinisedAndroid;
		} 
		
		Debug.Log ("Connection Responce: " + result.response.ToString() + " " +  result.message);
    }
	
	private void OnRetriveProductsFinisedAndroid(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinisedAndroid;

        if (result.isSuccess)
        {
			if (isBuyingNoads) {
				buyNoads();
				isBuyingNoads = false;
			}

			// Ads are also disabled when the retrieved inventory already lists the product as
			// purchased, not only after a purchase in this session.
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(PurcahseNoadsIDAndroid)) 
			{
				DisableAds();
			}
		} else {
		}
	}
	
	private void OnProductPurchasedAndroid(BillingResult result) {
		if(result.isSuccess) {
			DisableAds();
		} else {
        }
	}

	// This method is my callback.  
    // Google Play will call it with the success or failure code of the "connect" API.
	void ActionConnectionResultReceived(GooglePlayConnectionResult result) 
	{
	    if (result.IsSuccess) 
		{
	        Debug.Log ("GP Connected!");
	    }
	    else
	    {
	        Debug.Log ("GP Cnnection failed with code: "+result.code);
	    }                      
	}

	private void AndroidGamecenterAuthenticate()
    {
		// Skips when the user is already signed in or when a sign-in started here has not yet
		// reported back.
		if(Social.Active.localUser.authenticated || mAuthenticating) {
			return; // Already authenticated
		}
		
		// Uses the default Play Games configuration; the platform is initialized and made
		// Social.Active before Authenticate is called.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		
		mAuthenticating = true;
		// The callback clears mAuthenticating on success or failure, so a later call can retry.
		Social.localUser.Authenticate((bool success) => {
			mAuthenticating = false;
			
			if(success) {

            } else {
				Debug.LogWarning("Failed to sign in with Google Play Games.");
            }
        } );
    }

    /// <summary>
    /// Persists the flag as well as turning ads off, so the next Awake disables them again.
    /// </summary>
    private void DisableAds()
    {
        adsController.DiasbleAds();

        PlayerPrefs.SetInt(PREFS_NOADS_BOUGHT, 1);
    }

    //share

    public void OnShareClick()
    {
        StartCoroutine(PostScreenshot());
    }

    private System.Collections.IEnumerator PostScreenshot()
    {
        // ReadPixels has to wait until rendering for the frame has finished, or it may capture an
        // incomplete frame.
        yield return new WaitForEndOfFrame();

        string text = "Wow! I Just Scored " + menuController.labelScore.text + " in " + StoreURL;

        int width = Screen.width;
        int height = Screen.height;
        Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Copies the whole screen into the texture, and Apply uploads it before the texture goes
        // to the share intent; the texture is destroyed afterwards on every platform.
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshot.Apply();

        if (isIOS)
        {
        }
        else if (isAndroid)
        {
            AndroidSocialGate.StartShareIntent("Share", text, screenshot, string.Empty);
        }

        Destroy(screenshot);
    }

    public void OnFacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/CalmeroGamesLLC");
    }

    public void OnRateClick()
    {
        Application.OpenURL(StoreURL);
    }

    //gamecenter: android: google play games
    public void OnGamecenterClick()
    {
        if (isAndroid)
        {
            // When the user is not signed in, the click starts a new sign-in instead of showing
            // the leaderboard.
            if (Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardIDAndroid);
            }
            else
            {
                Debug.Log("Trying submit score but Social isn't connected");
				AndroidGamecenterAuthenticate();
            }
        }
    }

    public void ReportScore(int score)
    {
        if (isAndroid)
        {
            // Scores are reported only on Android with a signed-in user; otherwise the score is
            // dropped after a log line.
            if (Social.localUser.authenticated)
            {
                Social.ReportScore(score, LeaderboardIDAndroid, success =>
                {
                    //success == true -> reported successfully
                });
            }
            else
            {
                Debug.Log("Trying submit score but GP isn't connected");
            }
        } 
    }

    //in-apps
    public void OnBuyNoadsClick()
    {
        if (isAndroid)
        {
			// If the inventory is ready the purchase starts at once; otherwise the request is
			// remembered and completed after the products are retrieved.
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded) 
            {
				buyNoads();
			} else {
				isBuyingNoads = true;
				SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
			}
        }
    }

    private void buyNoads()
    {
        if (isAndroid)
        {
            SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(PurcahseNoadsIDAndroid);
        }
    }

    public void OnRestorePurchasesClick()
    {
			// Restore does nothing on any platform.
			if (isAndroid) {
				return;
			}
    }

    private void RestoreNoads()
    {
    }
}
