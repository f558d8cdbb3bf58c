/*
 * Controls the accumulated-currency popup and its two rewarded-ad offers: one doubles the offline
 * gain and the other doubles it again. The constructor fetches the registered view, registers
 * itself under the same id, and binds four view buttons. If an ad is already loaded, a press shows
 * it at once. Otherwise the button is marked loading, a video is requested, load and failure
 * handlers are subscribed, and a 5 second timeout starts; the load, failure, timeout and close
 * paths each remove both handlers and set the button back to watchRewarded. After the ad, the
 * reward callbacks close the panel, grant the gain through the active world's background spawn
 * controller, and may open doubled_panel.
 */
using GoogleMobileAds.Api;
using System;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using UnityEngine;

namespace BrataRen.CityMerge.UI
{
    public class AccumulatedCurrencyPanelController : IUIController
    {
        private UINavigationController navigationController;
        private readonly World[] _worlds;
        private AccumulatedCurrencyPanelView panelView;
        private GameDataContext _gameDataContext;

        public AccumulatedCurrencyPanelController(UINavigationController navigationController, World[] worlds, GameDataContext gameDataContext)
        {
            this.navigationController = navigationController;
           _worlds = worlds;
            _gameDataContext = gameDataContext;
            // The view must be registered under accumulated_currency_panel before this controller
            // is built, and its viewId is reused for every CloseView.
            panelView = navigationController.GetRegisteredView<AccumulatedCurrencyPanelView>("accumulated_currency_panel");
            navigationController.RegisterController(this, "accumulated_currency_panel");
            panelView.BindOnCloseButton(OnPanelClose);
            panelView.BindOnExtraCloseButton(OnExtraPanelClose);
            panelView.BindOnRewardedButton(OnRewardedDoubleOffline);
            panelView.BindOnExtraRewardedButton(OnRewardedExtraDoubleOffline);
        }

        /// <summary>
        /// Indexes _worlds by the int value of World.ActiveWorld, so the array order must follow
        /// WorldType.
        /// </summary>
        private BackgroundSpawnController BackgroundSpawnController => _worlds[(int) World.ActiveWorld].BackgroundSpawnController;

        /// <summary>
        /// With at least 425 experience in the first world and 12 or more hours since the stored
        /// extra-double time, the gain is granted with true and doubled_panel is not opened;
        /// otherwise false is passed and doubled_panel opens. A stored value of 0 ticks means year
        /// 1, so the 12 hour test passes. E.g. 500 experience and a stamp 13 hours old take the
        /// first branch; a stamp 3 hours old takes the second.
        /// </summary>
        private void OnGiveRewardDoubleOffline()
        {
            navigationController.CloseView(panelView.viewId, true);
            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            int playerExp = playerData.GetExperience(WorldType.First);
            bool itHasPassedLevel3 = playerExp >= 425;
            long ticks = playerData.GetExtraDoubleGoldTime(World.ActiveWorld);
            DateTime extraDoubleGoldTime = new DateTime(ticks);
            bool hasPassTwelveHours = (System.DateTime.Now - extraDoubleGoldTime).TotalHours >=12;
            Debug.Log("+% OnGiveRewardDoubleOffline");
            Debug.Log("+% OnGiveRewardDoubleOffline bool : "+(hasPassTwelveHours&&itHasPassedLevel3));
            if (itHasPassedLevel3 && hasPassTwelveHours)
            {
                BackgroundSpawnController.GiveDoubleOfflineGainRewarded(true);
            }
            else
            {
                BackgroundSpawnController.GiveDoubleOfflineGainRewarded(false);
                navigationController.PushView("doubled_panel",false);
            }
        }
        
        private void OnGiveRewardExtraDoubleOffline()
        {
            navigationController.CloseView(panelView.viewId, false);
            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // Stores the current time as the active world's extra-double time, which the 12 hour
            // test in OnGiveRewardDoubleOffline reads.
            playerData.SetExtraDoubleGoldTime(World.ActiveWorld, DateTime.Now.Ticks);
            BackgroundSpawnController.GiveExtraDoubleOfflineGainRewarded();
            navigationController.PushView("doubled_panel",false);
            Debug.Log(" &&&&&onGiveReward");
        }

        private void OnRewardedDoubleOffline()
        {
            Debug.Log("pressed rewarded button from doubleOfflineGainRewardedButton");
            if (AdsController.instance.rewardBasedVideo.IsLoaded() )
            {
                AdsController.instance.ShowRewardVideo(OnGiveRewardDoubleOffline);
            }
            else
            {
                _gameDataContext.SetRewardedButtonState("loadingVideo");
                // After 5 seconds, the error panel shows if no video has loaded, and the loaded
                // handler is removed.
                LeanTween.delayedCall(5f, ChangeRewardedState);
                // Removed first, so repeated presses keep one subscription each; close and the
                // load callbacks remove them again.
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
                AdsController.instance.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
                // The result arrives through the handlers just subscribed, and
                // HandleRewardBasedVideoLoaded then picks which reward to give.
                AdsController.instance.RequestRewardedVideo();
            }
        }
        
        
        /// <summary>
        /// The same flow as OnRewardedDoubleOffline, except that an already loaded ad gives the
        /// extra reward; a late load instead picks its reward from the button state.
        /// </summary>
        private void OnRewardedExtraDoubleOffline()
        {
            Debug.Log("pressed rewarded button from doubleOfflineGainRewardedButton");
            if (AdsController.instance.rewardBasedVideo.IsLoaded() )
            {
                AdsController.instance.ShowRewardVideo(OnGiveRewardExtraDoubleOffline);
            }
            else
            {
                _gameDataContext.SetRewardedButtonState("loadingVideo");
                LeanTween.delayedCall(5f, ChangeRewardedState);
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
                AdsController.instance.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
                AdsController.instance.RequestRewardedVideo();
            }
        }

        /// <summary>
        /// Removing both handlers first means each request shows at most one ad.
        /// </summary>
        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            // The popup's offer: the plain doubling, or the extra one once it asks "DOUBLE IT AGAIN?".
            AdsController.instance.ShowRewardVideo(_gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_DOUBLE_OFFLINE_GAIN_REWARDED_BUTTON_STATE) == "extraDoubleOffline"
                ? (Action)OnGiveRewardExtraDoubleOffline : OnGiveRewardDoubleOffline);
        }
        
        /// <summary>
        /// Cleans up the same way as a load, then shows the error panel with true, where the
        /// timeout passes false.
        /// </summary>
        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            OnRewardedFailedToPlay();
        }
        
        
        private void OnRewardedFailedToPlay()
        {
            ErrorPanelController.Show(navigationController, _gameDataContext, true);
        }
        
        /// <summary>
        /// Runs 5 seconds after a press that had to wait. The error panel appears only while the
        /// double offline gain button state still reads loadingVideo, and the handlers are removed
        /// in any case.
        /// </summary>
        private void ChangeRewardedState()
        {
            if (_gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_DOUBLE_OFFLINE_GAIN_BUTTON_STATE) == "loadingVideo")
                ErrorPanelController.Show(navigationController, _gameDataContext, false);
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            _gameDataContext.SetRewardedButtonState("watchRewarded");
        }

        /// <summary>
        /// Removing the handlers stops a video that finishes loading after the close from being
        /// shown.
        /// </summary>
        private void OnPanelClose()
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            // The pending timeout then shows no error over the closed panel.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            navigationController.CloseView(panelView.viewId,false);
        }
        
        private void OnExtraPanelClose()
        {
            // Rewrites the double-amount text from two PlayerPrefs strings, each wrapped in the
            // same rich-text color tag; a missing key leaves empty text inside its tags.
            // doubled_panel then opens without an ad being watched.
            _gameDataContext.SetValue("ui.popup.accumulated.description.double.amount",string.Format("<color=#FF8700FF>{0}</color><color=#FF8700FF>{1}</color>",PlayerPrefs.GetString("newValhack", string.Empty), PlayerPrefs.GetString("formatCharhack", string.Empty)),WorldType.First);
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            // The pending timeout then shows no error over the closed panel.
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            navigationController.CloseView(panelView.viewId,false);
            navigationController.PushView("doubled_panel",false);
        }

        /// <summary>
        /// Each appearance resets the button state and clears any loadingVideo left over from an
        /// earlier visit.
        /// </summary>
        public void OnViewAppear()
        {
            _gameDataContext.SetRewardedButtonState("watchRewarded");
            Debug.Log("%+ accumulated_currency_panel appeared");
        }

        public void OnViewDisappear()
        {
            Debug.Log("%+ accumulated_currency_panel disappear");
        }
    }
}
