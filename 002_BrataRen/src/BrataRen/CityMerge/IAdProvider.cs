/*
 * Contract for the game's ad layer. AdService implements it, and CityMergeServices registers it
 * under this interface. LoadVideoEvent is the parameterless delegate raised when a rewarded video
 * finishes loading.
 */
using System;
using BrataRen.Framework.Services.Advertising;

namespace BrataRen.CityMerge
{
    public delegate void LoadVideoEvent();

    public interface IAdProvider
    {
        event LoadVideoEvent LoadVideoEventHandler;

        bool CanShowInterstitial();

        bool CanShowRewardedVideo();

        bool IsProcessing();

        void PrepareInterstitial();

        void PrepareRewardedVideo();

        void ShowInterstitial();

        void ShowRewardedVideo(Action callback = null);

        /// <summary>
        /// Returns the concrete AdService so a show call can be chained after it.
        /// </summary>
        AdService AddFailedToPlayListener(Action callback);

        void ShowBanner();

        void HideBanner();

        bool IsBannerShown();

        void SetBannerPosition(BannerPosition bannerPosition);

        void RemoveLoadVideoEventHandler();

        bool HasLoadVideoEventHandler();
    }
}
