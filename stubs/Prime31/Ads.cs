// Stand-in for the Prime31 AdMob and Chartboost plugins for Android. No network call is made: each
// call prints one line of what it would do. An interstitial is ready once requested or cached,
// until it is shown.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public enum AdMobAndroidAd { SmartBannerPortrait }

    public enum AdMobAdPlacement { bottomCenter }

    public static class AdMobAndroid
    {
        static string interstitial;

        public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement) =>
            Console.WriteLine($"AdMob: banner {adUnitId} {type} at {placement}");

        public static void requestInterstitial(string adUnitId)
        {
            interstitial = adUnitId;
            Console.WriteLine($"AdMob: interstitial {adUnitId} requested");
        }

        public static bool isInterstitialReady() => interstitial != null;

        public static void displayInterstitial()
        {
            Console.WriteLine($"AdMob: interstitial {interstitial} shown");
            interstitial = null;
        }
    }

    public static class ChartboostAndroid
    {
        static readonly HashSet<string> cached = new HashSet<string>();

        public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInTestMode) =>
            Console.WriteLine($"Chartboost: started for app {appId}");

        public static void cacheInterstitial(string location)
        {
            cached.Add(location);
            Console.WriteLine($"Chartboost: interstitial cached at {location}");
        }

        public static bool hasCachedInterstitial(string location) => cached.Contains(location);

        public static void showInterstitial(string location)
        {
            cached.Remove(location);
            Console.WriteLine($"Chartboost: interstitial shown at {location}");
        }
    }
}
