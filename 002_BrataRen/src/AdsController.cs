/*
 * Drives mobile ads from one Unity component, reachable through the static instance field. Awake
 * initialises the SDK and hooks the rewarded video, and Start preloads an interstitial. A rewarded
 * video runs a stored callback when its reward event fires, and interstitials reload after each
 * close. The isShowInterstitial and isShowBanner flags let a load finishing later decide whether
 * to display the ad, and the IDataStore "Shop" and "RemoveAds" flags gate interstitials and
 * VisibleBanner.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System;
using BrataRen.CityMerge.Trackers;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.CityMerge.Data;

public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Assigned in each Awake, so the most recently awakened controller is the one others reach.
    /// </summary>
    public static AdsController instance;
    /// <summary>
    /// Held from ShowRewardVideo until the reward event, then cleared so it runs at most once.
    /// </summary>
    Action showCallback;
    public RewardBasedVideoAd rewardBasedVideo;

    public InterstitialAd interstitialAdView;
    BannerView bannerAdView;
    AdRequest request;
    /// <summary>
    /// When true, interstitial_AdLoaded shows the ad the moment loading finishes.
    /// </summary>
    public bool isShowInterstitial;
    public bool isShowBanner;
    [SerializeField] string idBanner = "ca-app-pub-0000000000000000/0000000000";
    [SerializeField] string idInterstitial = "ca-app-pub-0000000000000000/0000000001";
    [SerializeField] string idRewardVideo = "ca-app-pub-0000000000000000/0000000002";

    private void Awake() //when the app starts
    {
        instance = this;
        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        this.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

    }

    void Start()
    {
        RequestInterstitial();
    }

    public void RequestRewardedVideo()
    {
        Debug.Log("request reward video");
       
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, idRewardVideo);
    }

    public void ShowRewardVideo(Action callback = null)
    {
        Debug.Log("show rewardedads");
        // If no video is loaded, the callback is dropped and only a load starts; the caller must
        // call again to show.
        if (this.rewardBasedVideo.IsLoaded())
        {
            showCallback = callback;
            EndGameTracker.typeInt = 2;
            this.rewardBasedVideo.Show();
        }
        else
        {
            RequestRewardedVideo();
        }

    }
    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs e)
    {
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (showCallback != null)
        {
            showCallback.Invoke();
            showCallback = null;
        }
    }



    public void RequestInterstitial(bool isShowNow = false)
    {

        // Overwritten on every call, so a plain reload from interstitial_AdClosed cancels a
        // pending show-now request.
        isShowInterstitial = isShowNow;
        // The ad object and its handlers are created once; later calls only issue new load
        // requests, so handlers aren't subscribed twice.
        if (interstitialAdView == null)
        {
            interstitialAdView = new InterstitialAd(idInterstitial);
            this.interstitialAdView.OnAdLoaded += this.interstitial_AdLoaded;
            this.interstitialAdView.OnAdClosed += interstitial_AdClosed;
            this.interstitialAdView.OnAdOpening += interstitial_OnAdOpening;
        }

        AdRequest request = new AdRequest.Builder().Build();
        this.interstitialAdView.LoadAd(request);


    }

    void interstitial_OnAdOpening(object sender, EventArgs e)
    {
    }

    private void interstitial_AdClosed(object sender, EventArgs e)
    {
        // Preloads the next interstitial hidden, so a later ShowInterstitial finds one ready.
        RequestInterstitial();
    }

    private void interstitial_AdLoaded(object sender, EventArgs e)
    {
        if (isShowInterstitial)
        {
            interstitialAdView.Show();
        }
    }


    public void ShowInterstitial()
    {
        // When any check fails, a hidden reload starts instead of showing.
        if (this.interstitialAdView != null && this.interstitialAdView.IsLoaded() && CanShowInterstitial())
        {
            interstitialAdView.Show();
        }
        else
        {
            RequestInterstitial();
        }
    }

    public void RequestBanner()
    {
        // Unlike VisibleBanner, this does not check "RemoveAds".
        isShowBanner = true;
        if (bannerAdView == null)
        {
            bannerAdView = new BannerView(idBanner, AdSize.Banner, AdPosition.Top);
            // Built once and reused by every later LoadAd on this banner.
            request = new AdRequest.Builder().Build();
            bannerAdView.OnAdLoaded += HandleAdLoaded;
        }
        // Load the banner with the request.
        bannerAdView.LoadAd(request);
    }

    public void HideBanner()
    {
        // HandleAdLoaded checks this flag, so a load finishing after HideBanner stays hidden.
        isShowBanner = false;
        if (bannerAdView != null)
            bannerAdView.Hide();
    }

    public void VisibleBanner()
    {
        var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
        // A missing key reads as false, so banners show until "RemoveAds" is stored as true.
        bool removedAds = dataStore.GetBool("RemoveAds", false);
        if(removedAds == false) {
            isShowBanner = true;
            if (bannerAdView != null)
                bannerAdView.Show();
            else
                RequestBanner();
        }
    }
    public bool CanShowInterstitial()
    {
        var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
        bool hasShopOpened = dataStore.GetBool("Shop", false);
        bool removedAds = dataStore.GetBool("RemoveAds", false);

        // Needs Shop true and RemoveAds false; e.g. Shop true with RemoveAds true returns false.
        if (hasShopOpened == true && removedAds == false) {
            return true;
        }
        
        return false;
    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        // bannerAdView is set by then, since this handler is only subscribed after the banner is
        // created.
        if (isShowBanner)
            bannerAdView.Show();
    }

}
