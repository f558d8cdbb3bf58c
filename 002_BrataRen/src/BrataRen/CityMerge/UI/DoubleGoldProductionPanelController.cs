/*
 * Runs a panel that offers a rewarded video in exchange for stackable time added to the active
 * world. The rewarded button either shows a video that is already loaded or starts a load. During
 * a load, the button state in GameDataContext is set to loadingVideo, handlers are attached to the
 * shared AdsController events and a five second LeanTween timer starts. Whichever of the load
 * result, the timer or the close button comes first resets the state to watchRewarded and removes
 * the handlers. The grant itself happens only in the reward callback passed to ShowRewardVideo.
 */
using System;
using UnityEngine;
using BrataRen.Framework.UI;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Services;
using BrataRen.CityMerge.WorldArea;
using GoogleMobileAds.Api;

namespace BrataRen.CityMerge.UI
{
    public class DoubleGoldProductionPanelController : IUIController
    {
        private UINavigationController navigationController;
        private DoubleGoldProductionPanelView panelView;
        private GameDataContext _gameDataContext;

        public DoubleGoldProductionPanelController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            this.navigationController = navigationController;
            _gameDataContext = gameDataContext;

            // The view is looked up and this controller is registered under the same id, which
            // ties the two together in the navigation controller.
            panelView = navigationController.GetRegisteredView<DoubleGoldProductionPanelView>("double_gold_production_panel");
            navigationController.RegisterController(this, "double_gold_production_panel");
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
            Debug.Log("OnGiveReward");
            // Passed to ShowRewardVideo as the reward callback. It adds 7500 to the world that is
            // active when the reward arrives, which is not necessarily the one that was active
            // when the panel opened.
            CityMergeServices.GetStackableService().AddStackableTime(7500, World.ActiveWorld);
        }

        private void OnRewarded()
        {
            Debug.Log("pressed rewarded button from doubleProductionRewardedButton");
            if (AdsController.instance.rewardBasedVideo.IsLoaded())
            {
                AdsController.instance.ShowRewardVideo(OnGiveReward);
            }
            else
            {
                _gameDataContext.SetRewardedButtonState("loadingVideo");
                // If no load result arrives within 5 seconds, ChangeRewardedState finds the state
                // still at loadingVideo and shows the no-video error.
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
            // The handlers are detached before the show, so a later load started elsewhere does
            // not play a second video through this panel. Resetting the state makes the pending
            // timer skip its error.
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            AdsController.instance.ShowRewardVideo(OnGiveReward);
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            // Setting watchRewarded first keeps the 5 second timer from also showing the no-video
            // error on top of this failure error.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            OnRewardedFailedToPlay();
        }

        private void OnRewardedFailedToPlay()
        {
            ErrorPanelController.Show(navigationController, _gameDataContext, true);
        }
 
        private void ChangeRewardedState()
        {
            // If the state is still loadingVideo, neither load handler ran in time; otherwise the
            // state was already reset and no error is shown. The handlers are removed in both
            // cases, so a load that finishes late does not auto-play a video.
            if (_gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_DOUBLE_GOLD_PRODUCTION_BUTTON_STATE) == "loadingVideo")
                ErrorPanelController.Show(navigationController, _gameDataContext);
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
        }

        public void OnViewAppear()
        {
            // Each opening starts with the button in its watch state.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            _gameDataContext.SetValue("ui.doublegold.fill.state", World.ActiveWorld.ToString(),WorldType.First);
        }

        public void OnViewDisappear()
        {

        }
    }
}
