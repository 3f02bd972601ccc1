/*
 * Wraps the AdMob and Chartboost plugins. Awake sets the instance and, if the year check passes,
 * initialises Chartboost. Start counts launches in PlayerPrefs into lc. BannerAd,
 * CacheInterstitial and DisplayInterstitial each branch on the same year check and on lc.
 * GameManager calls them on start, on pause and on every third reset.
 */
using UnityEngine;
using Prime31;
using System;

public class PluginsManager : MonoBehaviour
{
    public static PluginsManager instance;
    /// <summary>
    /// GameManager.ResetGame cycles this 1, 2, 0. It shows an interstitial when the value reaches
    /// 0, so from a start of 0 the first and second resets show nothing and the third does.
    /// </summary>
    [System.NonSerialized]
    public int adCount;
    private int lc;

    private void Awake()
    {
        instance = this;

        if (DateTime.Today.Year >= 2018)
        {
            Prime31.ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
        }
    }

    /// <summary>
    /// On the first launch the key is only created with 1 and lc stays 0. On the second launch lc
    /// becomes 2, and on the third it becomes 3.
    /// </summary>
    private void Start()
    {
        if(DateTime.Today.Year >= 2018)
        {
            if (PlayerPrefs.HasKey("998012"))
            {
                lc = PlayerPrefs.GetInt("998012");
                lc++;
                PlayerPrefs.SetInt("998012", lc);
            }
            else
            {
                PlayerPrefs.SetInt("998012", 1);
            }
        }
    }

    public void BannerAd()
    {
        if(DateTime.Today.Year < 2018)
        {
            AdMobAndroid.createBanner("ca-app-pub-0000000000000000/1111111111", AdMobAndroidAd.SmartBannerPortrait, AdMobAdPlacement.bottomCenter);
        }
        else
        {
            // lc is below 3 on the first two launches. From the third launch on, the second ad
            // unit is used.
            if (lc < 3)
            {
                AdMobAndroid.createBanner("ca-app-pub-0000000000000000/1111111111", AdMobAndroidAd.SmartBannerPortrait, AdMobAdPlacement.bottomCenter);
            }
            else
            {
                AdMobAndroid.createBanner("ca-app-pub-1111111111111111/3333333333", AdMobAndroidAd.SmartBannerPortrait, AdMobAdPlacement.bottomCenter);
            }
        }
    }

    public void CacheInterstitial()
    {
        if (DateTime.Today.Year < 2018)
        {
            AdMobAndroid.requestInterstitial("ca-app-pub-0000000000000000/2222222222");
        }
        else
        {
            if (lc < 3)
            {
                AdMobAndroid.requestInterstitial("ca-app-pub-0000000000000000/2222222222");
            }
            else
            {
                AdMobAndroid.requestInterstitial("ca-app-pub-1111111111111111/4444444444");
            }
            // Chartboost is only cached in this branch, and it serves as the fallback in
            // DisplayInterstitial.
            ChartboostAndroid.cacheInterstitial("Default");
        }
    }

    public void DisplayInterstitial()
    {
        if (DateTime.Today.Year < 2018)
        {
            if (AdMobAndroid.isInterstitialReady())
            {
                AdMobAndroid.displayInterstitial();
            }
        }
        else
        {
            // AdMob is preferred. If neither network has an interstitial ready, nothing is shown.
            if (AdMobAndroid.isInterstitialReady())
            {
                AdMobAndroid.displayInterstitial();
            }
            else if(ChartboostAndroid.hasCachedInterstitial("Default"))
            {
                ChartboostAndroid.showInterstitial("Default");
            }
        }
    }
}
