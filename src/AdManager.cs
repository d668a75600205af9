using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

public class AdManager : MonoSingleton<AdManager> {
	public delegate void VideoAdDelegate(bool success);
    public event VideoAdDelegate OnVideoAdDone;

    public string m_videoId = "rewardedVideo";
    public string m_admobInterstitialIdIOS = "YOUR_ADMOB_INTERSTITIAL_ID_IOS";
    public string m_admobInterstitialIdAndroid = "YOUR_ADMOB_INTERSTITIAL_ID_ANDROID";

    private InterstitialAd m_admobInterstitial;

    protected override void Awake() {
        base.Awake();
        m_admobInterstitial = LoadAdMobRequest();
    }

    private InterstitialAd LoadAdMobRequest() {
        string adMobInterstitialId = m_admobInterstitialIdIOS;
        #if UNITY_ANDROID
        adMobInterstitialId = m_admobInterstitialIdAndroid;
        #endif
        InterstitialAd ad = new InterstitialAd(adMobInterstitialId);
        ad.OnAdClosed += OnAdmobAdDidClose;
        ad.OnAdFailedToLoad += OnAdMobDidFail;
        AdRequest request = new AdRequest.Builder().Build();
        ad.LoadAd(request);
        return ad;
    }

    public bool IsVideoAdReady {
        get {
            return Advertisement.IsReady(m_videoId);
        }
    }

    public void ShowRewardedAd() {
        if (Advertisement.IsReady(m_videoId)) {
            ShowOptions options = new ShowOptions {
                resultCallback = HandleShowResult
            };
            Advertisement.Show(m_videoId, options);
        }
        else {
            Debug.LogWarning("Ads not ready!");
        }
    }

    public void ShowInterstitialAds() {
        bool bLoadAdMobRequest = true;
        if (m_admobInterstitial != null) {
            if (m_admobInterstitial.IsLoaded()) {
                bLoadAdMobRequest = false;
                m_admobInterstitial.Show();
                Debug.Log("Show Admob Interstitial");
            }
        }

        if (bLoadAdMobRequest) {
            if (m_admobInterstitial != null) m_admobInterstitial.Destroy();
            m_admobInterstitial = LoadAdMobRequest();
        }
    }

    void OnAdmobAdDidClose(object sender, System.EventArgs e) {
        m_admobInterstitial.Destroy();
        m_admobInterstitial = LoadAdMobRequest();
        Debug.Log("Closing AdMob");
    }

    void OnAdMobDidFail(object sender, AdFailedToLoadEventArgs e) {
        Debug.LogError("Failed to load Admob Interstitial");
    }

    private void HandleShowResult(ShowResult result) {
        bool success = false;
        switch (result) {
            case ShowResult.Finished:
                success = true;
                Debug.Log("The ad was successfully watched.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }

        if (OnVideoAdDone != null) {
            OnVideoAdDone(success);
        }
    }
}
