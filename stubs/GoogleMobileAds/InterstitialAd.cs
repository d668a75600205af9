// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): an interstitial loads at once for any ad unit id
// given a request, reports loaded, and on Show is logged as shown and closed (OnAdClosed); Destroy unloads it and
// drops its listeners. ShownCount counts the interstitials shown since the engine's last reset.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder { public AdRequest Build() { return new AdRequest(); } }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class InterstitialAd
    {
        static InterstitialAd() { EngineHost.Resetting += () => ShownCount = 0; }
        public static int ShownCount { get; private set; }

        readonly string m_adUnitId;
        bool m_loaded;

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { m_adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            m_loaded = request != null && !string.IsNullOrEmpty(m_adUnitId);
            if (m_loaded) Debug.Log("AdMob interstitial loaded: " + m_adUnitId);
            else if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded() { return m_loaded; }

        public void Show()
        {
            if (!m_loaded)
            {
                Debug.LogWarning("AdMob interstitial not loaded: " + m_adUnitId);
                return;
            }
            m_loaded = false;
            ShownCount++;
            Debug.Log("AdMob interstitial shown and closed: " + m_adUnitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            m_loaded = false;
            OnAdClosed = null;
            OnAdFailedToLoad = null;
        }
    }
}
