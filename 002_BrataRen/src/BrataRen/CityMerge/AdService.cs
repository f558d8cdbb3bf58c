/*
 * Wraps the advertising service returned by CityMergeServices.GetAds() behind one fixed
 * interstitial placement and one fixed rewarded placement, and adds the game's own rules on top.
 * Start subscribes to three rewarded-video events and Destroy removes them, so Start must run
 * before any ad result reaches this class. ShowRewardedVideo stores a one-shot callback that the
 * reward handler runs and then clears. AddFailedToPlayListener stores a second one-shot callback
 * that the failure handler runs and then clears. When an ad can't be shown, the Show methods only
 * start loading one instead.
 */
using System;
using System.Collections.Generic;
using BrataRen.CityMerge.Trackers;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.CityMerge
{
    public class AdService : IAdProvider, IProvider
    {
        private const string InterstitialPlacement = "INTERSTITIAL";

        private const string RewardedVideoPlacement = "REWARDED_VID";

        /// <summary>
        /// Set only when a rewarded video actually starts showing, and cleared after the reward
        /// event runs it.
        /// </summary>
        private Action showCallback;

        /// <summary>
        /// Runs at most once on a failed-to-play event. It is also cleared when a reward is
        /// received, so it can't fire later for a different ad.
        /// </summary>
        private Action _rewardedFailedToPlayCallback;

        public event LoadVideoEvent LoadVideoEventHandler;

        public void Awake()
        {
        }

        public void Start()
        {
            // Destroy removes exactly these three handlers, so add any new subscription to both
            // methods.
            CityMergeServices.GetAds().AddListener(AdEvent.REWARDED_LOADED, HandleOnVideoLoaded, false);
            CityMergeServices.GetAds().AddListener(AdEvent.REWARDED_REWARD_RECEIVED, HandleOnRewardedReceived, false);
            CityMergeServices.GetAds().AddListener(AdEvent.REWARDED_FAILED_TO_PLAY, HandleOnRewardedFailedToPlay, false);
        }

        public void Destroy()
        {
            CityMergeServices.GetAds().RemoveListener(AdEvent.REWARDED_LOADED, HandleOnVideoLoaded);
            CityMergeServices.GetAds().RemoveListener(AdEvent.REWARDED_REWARD_RECEIVED, HandleOnRewardedReceived);
            CityMergeServices.GetAds().RemoveListener(AdEvent.REWARDED_FAILED_TO_PLAY, HandleOnRewardedFailedToPlay);
        }

        public bool CanShowInterstitial()
        {
            IDataStore dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            // Interstitials need "Shop" to be true and "RemoveAds" to be false. Missing keys read
            // as false, so a fresh store never shows one.
            if (dataStore.GetBool("Shop", false) && !dataStore.GetBool("RemoveAds", false))
            {
                return CityMergeServices.GetAds().CanShowInterstitial(InterstitialPlacement);
            }
            return false;
        }

        public bool CanShowRewardedVideo()
        {
            return CityMergeServices.GetAds().CanShowRewardedVideo(RewardedVideoPlacement);
        }

        public void PrepareInterstitial()
        {
            // Skips the request while an ad is already loaded or still loading, so repeated calls
            // don't stack load requests.
            if (!CityMergeServices.GetAds().IsInterstitialLoaded(InterstitialPlacement) &&
                !CityMergeServices.GetAds().IsInterstitialLoading(InterstitialPlacement))
            {
                CityMergeServices.GetAds().PrepareInterstitial(InterstitialPlacement);
            }
        }

        public void PrepareRewardedVideo()
        {
            if (!CityMergeServices.GetAds().IsRewardedVideoLoaded(RewardedVideoPlacement) &&
                !CityMergeServices.GetAds().IsRewardedVideoLoading(RewardedVideoPlacement))
            {
                CityMergeServices.GetAds().PrepareRewardedVideo(RewardedVideoPlacement);
            }
        }

        public void ShowInterstitial()
        {
            if (CanShowInterstitial())
            {
                // Records the ad type for EndGameTracker before showing: 1 here, 2 for rewarded
                // video.
                EndGameTracker.typeInt = 1;
                CityMergeServices.GetAds().ShowInterstitial(InterstitialPlacement, true);
            }
            else
            {
                // Nothing is shown on this call; it only starts loading an interstitial for a
                // later attempt.
                PrepareInterstitial();
            }
        }

        public bool IsProcessing()
        {
            return false;
        }

        public void ShowRewardedVideo(Action callback = null)
        {
            if (CanShowRewardedVideo())
            {
                // Stored only when the ad is shown. A null callback makes the reward handler do
                // nothing.
                showCallback = callback;
                EndGameTracker.typeInt = 2;
                CityMergeServices.GetAds().ShowRewardedVideo(RewardedVideoPlacement, true);
            }
            else
            {
                PrepareRewardedVideo();
            }
        }

        /// <summary>
        /// Returns this so calls can chain, e.g.
        /// AddFailedToPlayListener(onFail).ShowRewardedVideo(onReward). A second call replaces the
        /// earlier callback.
        /// </summary>
        public AdService AddFailedToPlayListener(Action callback)
        {
            _rewardedFailedToPlayCallback = callback;
            return this;
        }

        public void ShowBanner()
        {
            IDataStore dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            // Unlike interstitials, the banner ignores the "Shop" flag and depends only on
            // "RemoveAds".
            if (!dataStore.GetBool("RemoveAds", false))
            {
                Debug.Log("***** showBanner called: " + !dataStore.GetBool("RemoveAds", false));
                CityMergeServices.GetAds().ShowBanner();
            }
        }

        public void HideBanner()
        {
            CityMergeServices.GetAds().HideBanner();
        }

        public bool IsBannerShown()
        {
            return CityMergeServices.GetAds().IsBannerShown();
        }

        public void SetBannerPosition(BannerPosition bannerPosition)
        {
            CityMergeServices.GetAds().SetBannerPosition(bannerPosition);
            Debug.Log("***** set banner position called: " + bannerPosition);
        }

        public void RemoveLoadVideoEventHandler()
        {
            // Drops every subscriber at once, not just one.
            LoadVideoEventHandler = null;
        }

        public bool HasLoadVideoEventHandler()
        {
            return LoadVideoEventHandler != null;
        }

        private void HandleOnVideoLoaded(AdEvent adEvent, AdEventData adEventData)
        {
            OnLoadVideoEvent();
        }

        private void HandleOnRewardedReceived(AdEvent adEvent, AdEventData adEventData)
        {
            // Clears both callbacks after the reward, so a later reward or failure event doesn't
            // rerun them.
            if (showCallback != null)
            {
                showCallback();
                showCallback = null;
                _rewardedFailedToPlayCallback = null;
            }
        }

        private void HandleOnRewardedFailedToPlay(AdEvent adEvent, AdEventData adEventData)
        {
            if (_rewardedFailedToPlayCallback != null)
            {
                _rewardedFailedToPlayCallback();
                _rewardedFailedToPlayCallback = null;
            }
        }

        private string LogAdEventData(AdEventData adEventData)
        {
            // Output starts as "adUnitInfo; networkName" plus a newline, then appends each
            // networkData entry as key: value. A null networkData leaves only the first line.
            string log = adEventData.adUnitInfo + "; " + adEventData.networkName + "\n";
            if (adEventData.networkData != null)
            {
                foreach (KeyValuePair<string, object> entry in adEventData.networkData)
                {
                    log = log + entry.Key + ": " + entry.Value;
                }
            }
            return log;
        }

        protected virtual void OnLoadVideoEvent()
        {
            // Copies the event to a local so the null check and the call use the same snapshot.
            LoadVideoEvent handler = LoadVideoEventHandler;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
