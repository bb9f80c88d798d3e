/*
 * Manages one persistent AdMob banner and interstitial. reqBanner and reqInter build and load new
 * ads unless GameController's hide flags are set, and a loaded banner shows itself through
 * HandleAdLoaded. Closing an interstitial destroys it and loads a replacement at once, so
 * ShowInter normally finds one ready. ShowBanner, HideBanner and ShowInter assume a matching
 * request has already run.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using System;

public class NormalAdManager : MonoBehaviour
{

    public static NormalAdManager instance;
    private BannerView bannerView;
    private InterstitialAd interstitial;

    /// <summary>
    /// Keeps the first instance across scenes and destroys any later copies.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    public void reqBanner()
    {
        if (!GameController.instance.hidebanner)
        {
            this.RequestBanner();
        }
    }

    public void reqInter()
    {
        if (!GameController.instance.hideInter)
        {
            // An earlier interstitial is unhooked and destroyed before the new one replaces it.
            if (this.interstitial != null)
            {
                this.interstitial.OnAdClosed -= HandleAdClosed;
                this.interstitial.Destroy();
            }
            this.RequestInterstitial();
        }
    }

    private void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        // Each call destroys any earlier banner and builds a new one.
        if (this.bannerView != null)
        {
            this.bannerView.Destroy();
        }
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        // The banner is shown as soon as it loads, not only when ShowBanner is called.
        this.bannerView.OnAdLoaded += this.HandleAdLoaded;

        // Create an ad request.
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("YOUR_TEST_DEVICE_ID_1")
            .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
            .SetGender(Gender.Male)
            .Build();
        // Load the banner with the request.
        this.bannerView.LoadAd(request);

    }
    /// <summary>
    /// bannerView is null until reqBanner has built one.
    /// </summary>
    public void ShowBanner()
    {
        this.bannerView.Show();
    }
    public void HideBanner()
    {
        this.bannerView.Hide();
    }
    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        this.interstitial = new InterstitialAd(adUnitId);

        // HandleAdClosed and reqInter both unhook before Destroy, so each live interstitial holds
        // one subscription.
        this.interstitial.OnAdClosed += this.HandleAdClosed;
        // Create an ad request.
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("YOUR_TEST_DEVICE_ID_1")
            .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
            .SetGender(Gender.Male)
            .Build();
        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        this.ShowBanner();
    }

    /// <summary>
    /// Preloads the next interstitial right after the current one is closed.
    /// </summary>
    public void HandleAdClosed(object sender, EventArgs args)
    {
        this.interstitial.OnAdClosed -= HandleAdClosed;
        this.interstitial.Destroy();
        this.RequestInterstitial();
    }

    public void ShowInter()
    {
        // Does nothing if the interstitial is still loading or failed to load.
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
    }

}
