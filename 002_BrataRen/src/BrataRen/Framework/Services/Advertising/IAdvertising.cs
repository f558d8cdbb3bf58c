/*
 * Declares what an ad network provider offers: interstitials and rewarded videos addressed by
 * placement info id, banner calls without an id, and typed listeners per AdEvent. As an IProvider
 * it gets its Awake and Start from ServiceLocator.Boot.
 */
using System;

namespace BrataRen.Framework.Services.Advertising
{
    public enum BannerPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// An ad network: banners, interstitials and rewarded videos by placement (info id), with
    /// listeners for its AdEvents.
    /// </summary>
    public interface IAdvertising : IProvider
    {
        void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false);

        void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack);

        /// <summary>
        /// Interstitials and rewarded videos share the same five calls: can-show, loaded and
        /// loading checks, prepare and show.
        /// </summary>
        bool CanShowInterstitial(string infoId);

        bool IsInterstitialLoaded(string infoId);

        bool IsInterstitialLoading(string infoId);

        void PrepareInterstitial(string infoId);

        void ShowInterstitial(string infoId, bool reloadAfterDismiss = false);

        bool CanShowRewardedVideo(string infoId);

        bool IsRewardedVideoLoaded(string infoId);

        bool IsRewardedVideoLoading(string infoId);

        void PrepareRewardedVideo(string infoId);

        void ShowRewardedVideo(string infoId, bool reloadAfterDismiss = false);

        void ShowBanner();

        void HideBanner();

        bool IsBannerShown();

        void SetBannerPosition(BannerPosition bannerPosition);
    }
}
