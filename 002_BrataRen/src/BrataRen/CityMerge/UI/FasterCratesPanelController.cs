/*
 * Offers a rewarded video that, once watched, sets the FasterCratesController timer to the
 * configured faster-crates duration and closes the popup. The rewarded flow matches the double
 * gold production panel. A loaded video is shown at once. Otherwise the button state goes to
 * loadingVideo, load handlers are attached to AdsController and a five second timer starts. The
 * first of the load event, the failure event, the timer or the close button resets the state to
 * watchRewarded and detaches the handlers. Only the timer checks the state before showing the
 * no-video error.
 */
using System;
using UnityEngine;
using BrataRen.Framework.UI;
using BrataRen.CityMerge.UI.Views;
using Game.Scripts.Controllers;
using GoogleMobileAds.Api;

namespace BrataRen.CityMerge.UI
{
    public class FasterCratesPanelController : IUIController
    {
        private UINavigationController navigationController;
        private FasterCratesPanelView panelView;
        private FasterCratesController _fasterCratesController;
        private GameConfig _gameConfig;
        private GameDataContext _gameDataContext;

        public FasterCratesPanelController(UINavigationController navigationController, FasterCratesController fasterCratesController, GameConfig gameConfig, GameDataContext gameDataContext)
        {
            this.navigationController = navigationController;
            _gameDataContext = gameDataContext;
            _fasterCratesController = fasterCratesController;
            _gameConfig = gameConfig;

            // The view and this controller share the faster_crates_popup id, which OnGiveReward
            // also uses to close the popup.
            panelView = navigationController.GetRegisteredView<FasterCratesPanelView>("faster_crates_popup");
            navigationController.RegisterController(this, "faster_crates_popup");
            panelView.BindOnCloseButton(OnPanelClose);
            panelView.BindOnRewardedButton(OnRewarded);
        }

        private void OnPanelClose()
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            // The pending timeout then shows no error over the closed panel.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            navigationController.CloseView(panelView.viewId);
        }

        private void OnGiveReward()
        {
            // This assigns rather than adds, so a second reward resets the remaining time to
            // fasterCratesTime instead of extending it.
            _fasterCratesController.RemainingTime = _gameConfig.fasterCratesTime;
            navigationController.CloseView("faster_crates_popup");
            Debug.Log("watch faster crates rewarded : " + _gameConfig.fasterCratesTime);
        }

        private void OnRewarded()
        {
            Debug.Log("pressd faster crates rewarded");
            Debug.Log("pressed rewarded button from doubleProductionRewardedButton");
            if (AdsController.instance.rewardBasedVideo.IsLoaded())
            {
                AdsController.instance.ShowRewardVideo(OnGiveReward);
            }
            else
            {
                _gameDataContext.SetRewardedButtonState("loadingVideo");
                // After 5 seconds, ChangeRewardedState shows the no-video error if no load result
                // has reset the state.
                LeanTween.delayedCall(5f, ChangeRewardedState);
                // Removed first, so repeated presses keep one subscription each.
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
                AdsController.instance.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
                AdsController.instance.RequestRewardedVideo();
            }
        }

        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            // The handlers are detached before the show, which keeps a later load from playing a
            // second video through this panel.
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            AdsController.instance.ShowRewardVideo(OnGiveReward);
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            // Resetting the state first stops the pending timer from adding the no-video error
            // over the failure error.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            OnRewardedFailedToPlay();
        }

        private void OnRewardedFailedToPlay()
        {
            ErrorPanelController.Show(navigationController, _gameDataContext, true);
        }

        private void ChangeRewardedState()
        {
            // Reads the faster crates button state key. Any value other than loadingVideo means a
            // load handler or the close button already reset it.
            if (_gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_FASTERCRATES_BUTTON_STATE) == "loadingVideo")
            {
                ErrorPanelController.Show(navigationController, _gameDataContext);
            }
            // The handlers are removed in both cases, so a load that finishes after the timeout
            // does not auto-play the video.
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
        }

        public void OnViewAppear()
        {
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            // Refreshes the popup's slow and fast texts each time it opens.
            _gameDataContext.UpdateFasterCratesPopupSlowFastTexts();
        }

        public void OnViewDisappear()
        {

        }
    }
}
