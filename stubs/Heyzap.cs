// Stand-in for the Heyzap ads SDK (Heyzap namespace): an ad service, not rebuilt. Each call prints
// what the player would see; a banner answers "loaded", a fetched rewarded video is watched to the
// end.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        /// <summary>
        /// The publisher id and options are ignored; the real SDK starts its ad service with them.
        /// </summary>
        public static void Start(string publisherId, int options) => Console.WriteLine("Heyzap: started");
        public static void ShowMediationTestSuite() => Console.WriteLine("Heyzap: mediation test suite shown");

        internal static void Reset()
        {
            HZBannerAd.listener = null;
            HZIncentivizedAd.listener = null;
            HZIncentivizedAd.available = false;
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        internal static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Console.WriteLine("Heyzap: banner shown at " + options.Position);
            listener?.Invoke("loaded", "");
        }

        public static void Destroy() => Console.WriteLine("Heyzap: banner removed");
    }

    public static class HZInterstitialAd
    {
        public static void Show() => Console.WriteLine("Heyzap: interstitial shown");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        internal static AdDisplayListener listener;
        internal static bool available;

        public static void Fetch()
        {
            // Available at once here; the real SDK fetches the ad over the network first.
            available = true;
            Console.WriteLine("Heyzap: rewarded video fetched");
        }

        public static bool IsAvailable() => available;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Show()
        {
            if (!available) return;
            available = false;
            Console.WriteLine("Heyzap: rewarded video shown");
            listener?.Invoke("incentivized_result_complete", "");
        }
    }
}
