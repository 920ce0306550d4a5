using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Static wrapper around one banner and three interstitial units. initAdmob must run before any
/// show or hide call, because those use the static fields without null checks.
/// </summary>
public static class Admob
{
    private const string appId = "YOUR_ADMOB_APP_ID";

    private const string adBannerId = "YOUR_BANNER_AD_UNIT_ID";
    private const string adInterstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    private const string adInterstitial1Id = "YOUR_INTERSTITIAL_1_AD_UNIT_ID";
    private const string adInterstitial2Id = "YOUR_INTERSTITIAL_2_AD_UNIT_ID";

    // These are the ads to be shown.
    private static BannerView banner;
    private static InterstitialAd interstitial;
    private static InterstitialAd interstitial1;
    private static InterstitialAd interstitial2;
    // Whether showBanner was called last, so that a banner that loads or refreshes stays shown.
    private static bool bannerShown;

    // Initialize the Google Mobile Ads SDK.
    private static void Init(String appid)
    {
        // Called only from initAdmob, before any ad is requested.
        MobileAds.Initialize(appid);
    }

    // Request ad
    private static BannerView RequestBanner(string adUnitId)
    {
        // Create a 320x50 banner at the top of the screen.
        BannerView bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        // Register for ad events.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Every event goes to the shared logging handlers below. Only the loaded and closed
        // handlers change any state.
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        // Load a banner ad.
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        return bannerView;
    }

    // Request banner ad with screen location
    private static BannerView RequestBanner(string adUnitId, int x, int y)
    {
        // Create a 320x50 banner at the given position.
        BannerView bannerView = new BannerView(adUnitId, AdSize.Banner, x, y);
        // Register for ad events.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        // Load a banner ad.
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        return bannerView;
    }

    // Destroy banner ad
    private static void destroyBanner(BannerView bannerView)
    {
        bannerView.Destroy();
    }

    #region Banner callback handlers

    /// <summary>
    /// A banner is hidden when it loads unless showBanner was called last, so it appears only
    /// while showBanner holds. The type check is needed because interstitials also raise this
    /// event through the same handler.
    /// </summary>
    private static void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
        if (sender is BannerView && !bannerShown)
        {
            ((BannerView)sender).Hide();
        }
    }

    private static void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    private static void HandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    private static void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
        // A closed interstitial is used up: it is destroyed and replaced by a newly requested one
        // for the same unit, so a later call has a fresh ad loading.
        if (sender == interstitial)
        {
            interstitial.Destroy();
            interstitial = RequestInterstitial(adInterstitialId);
        }
        else if (sender == interstitial1)
        {
            interstitial1.Destroy();
            interstitial1 = RequestInterstitial(adInterstitial1Id);
        }
        else if (sender == interstitial2)
        {
            interstitial2.Destroy();
            interstitial2 = RequestInterstitial(adInterstitial2Id);
        }
    }

    private static void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }
    #endregion

    // Request ad
    private static InterstitialAd RequestInterstitial(string adUnitId)
    {
        // Create a fullscreen ad.
        InterstitialAd interstitial = new InterstitialAd(adUnitId);
        // Register for ad events.
        interstitial.OnAdLoaded += HandleOnAdLoaded;
        // Interstitials reuse the banner handlers. The type check in HandleOnAdLoaded keeps them
        // from being cast to BannerView.
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.OnAdOpening += HandleOnAdOpened;
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        // Load a fullscreen ad.
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
        return interstitial;
    }

    // Show ad
    private static void showInterstitial(InterstitialAd interstitial)
    {
        // If the ad has not finished loading, this call shows nothing.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    // Destory ad
    private static void destroyInterstitial(InterstitialAd interstitial)
    {
        interstitial.Destroy();
    }

    #region functions for other scripts
    /// <summary>
    /// init admob 
    /// must be called after admob instance was created
    /// no need to call any functions in this calss out of unity environment
    /// </summary>
    public static void initAdmob()
    {
        Init(appId);
        // The banner is placed at x = 0, y = 0 rather than at an anchored position.
        banner = RequestBanner(adBannerId, 0, 0);
        interstitial = RequestInterstitial(adInterstitialId);
        interstitial1 = RequestInterstitial(adInterstitial1Id);
        interstitial2 = RequestInterstitial(adInterstitial2Id);
    }

    // Show banner ad
    public static void showBanner()
    {
        bannerShown = true;
        banner.Show();
    }

    // Hide banner ad
    public static void hideBanner()
    {
        bannerShown = false;
        banner.Hide();
    }

    // Show Interstitial ad
    // param randomNum is the chance to show ad while randomDen is total numbers
    // only selected ad is chosen to show
    public static void showInterstitial(int randomNum, int randomDen)
    {
        // Random.Range with int arguments returns a value from 0 to randomDen - 1. The test
        // therefore passes for randomNum of those randomDen values. With randomNum 1 and randomDen
        // 3, only 0 passes, a 1 in 3 chance. A randomNum of 0 or less never shows. A randomNum of
        // at least randomDen always tries.
        if (UnityEngine.Random.Range(0, randomDen) <= randomNum - 1)
        {
            // The ad is replaced once it is closed (HandleOnAdClosed).
            showInterstitial(interstitial);
        }

    }

    // Show Interstitial ad
    public static void showInterstitial1(int randomNum, int randomDen)
    {
        // Same chance rule as showInterstitial, for the second unit.
        if (UnityEngine.Random.Range(0, randomDen) <= randomNum - 1)
        {
            showInterstitial(interstitial1);
        }
    }

    // Show Interstitial ad
    public static void showInterstitial2(int randomNum, int randomDen)
    {
        // Same chance rule as showInterstitial, for the third unit.
        if (UnityEngine.Random.Range(0, randomDen) <= randomNum - 1)
        {
            showInterstitial(interstitial2);
        }
    }
    #endregion
}
