// Stand-in for Google Mobile Ads (GoogleMobileAds, GoogleMobileAds.Api): banner and interstitial ads that load, show, hide and close, printing what they do.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }
    public enum Gender { Male }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        string unitId;
        AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { unitId = adUnitId; this.position = position; }

        /// <summary>
        /// OnAdLoaded fires at once, inside LoadAd, in this stub; with the SDK it comes later, once
        /// the ad has loaded.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("Mobile Ads: banner " + unitId + " loaded");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public void Show() { Debug.Log("Mobile Ads: banner " + unitId + " shown at the " + position); }
        public void Hide() { Debug.Log("Mobile Ads: banner " + unitId + " hidden"); }
        public void Destroy() { Debug.Log("Mobile Ads: banner " + unitId + " destroyed"); }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        string unitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { unitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("Mobile Ads: interstitial " + unitId + " loaded");
        }
        public bool IsLoaded() { return loaded; }

        // The player watches the interstitial and closes it.
        public void Show()
        {
            // OnAdClosed fires before Show returns here; with the SDK it comes later, when the
            // player dismisses the ad.
            loaded = false;
            Debug.Log("Mobile Ads: interstitial " + unitId + " shown");
            Debug.Log("Mobile Ads: interstitial " + unitId + " closed");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
        public void Destroy()
        {
            loaded = false;
            Debug.Log("Mobile Ads: interstitial " + unitId + " destroyed");
        }
    }
}
