/*
 * Drives the panel that opens a crate sitting on a building entity. When the view appears it shows
 * a spinner, waits out a timed roll, then picks a building through the data provider and shows it
 * with its respin cost. PassBuildingEntity and SetCallBack must be called before the view is
 * pushed: the spin reads the entity's mysteryBox component at once, and the callback is cleared
 * each time the view disappears. A rewarded video runs the spin again, either at once or after an
 * on-demand load bounded by a five-second timeout, while the gem-paid respin path sets
 * hasRespinned so the roll is tracked as gem spend. When the view disappears, the last rolled
 * building replaces the crate on the entity and the callback reports it.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using GoogleMobileAds.Api;
using BrataRen.Framework.Services;

namespace BrataRen.CityMerge.UI
{
    public class MysteryBoxPanelController : IUIController
    {
        private UINavigationController navigationController;
        private MysteryBoxPanelView panelView;
        private GameDataContext gameDataContext;
        private DataProvider dataProvider;
        /// <summary>
        /// Entity whose mysteryBox component supplies the crate id used for cost, roll and box
        /// type; set by PassBuildingEntity.
        /// </summary>
        private Entitas.Entity buildingEntity;
        /// <summary>
        /// Last rolled building; it is null until the first roll, and SpawnSelectedBuilding does
        /// nothing while it is null.
        /// </summary>
        private BuildingVO building;
        /// <summary>
        /// Raw id returned by the last random choice, which is fed back into the next choice;
        /// cleared on entity hand-over and on disappear.
        /// </summary>
        private string previousBuildingId;
        /// <summary>
        /// Invoked with true, the rolled building, the entity and the effect name mysteryOpenFX
        /// when the building is spawned.
        /// </summary>
        private Action<bool, BuildingVO, Entitas.Entity, string> callback;
        /// <summary>
        /// Set only by the gem respin; it makes RollBox report the gem spend and is reset on
        /// disappear.
        /// </summary>
        public bool hasRespinned;
        /// <summary>
        /// Full spin time in seconds; StarSpinning halves it when the faster-mystery purchase is
        /// owned.
        /// </summary>
        public float spinningAnimationLength = 1.5f;

        /// <summary>
        /// Title and box type are both recomputed by UpdateMysteryBoxUi on every spin; the flag
        /// also picks the analytics names.
        /// </summary>
        string _title;

        bool _isMysteryBox;

        public MysteryBoxPanelController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            this.navigationController = navigationController;
            this.gameDataContext = gameDataContext;

            this.panelView = this.navigationController.GetRegisteredView<MysteryBoxPanelView>("mystery_panel");
            // The panel cannot be closed until a roll finishes; RollBox sets this back to true.
            this.panelView.IsClosable = false;
            this.navigationController.RegisterController(this, "mystery_panel");

            this.dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            this.panelView.BindOnCloseButton(this.OnPanelClose);
            this.panelView.BindOnRewardedButton(this.OnRewarded);
        }
        private void OnPanelClose()
        {
            // Pending ad-load handlers are dropped before closing, so a late load cannot start a
            // video for the closed panel.
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            // The pending timeout then shows no error over the closed panel.
            gameDataContext.SetRewardedButtonState("watchRewarded");

            // The analytics type is gift_box_take unless the crate counts as a mystery box, which
            // gives mystery_box_take and the screen mystery_box_take_popup.
            string type =  "gift_box_take";

            if(_isMysteryBox)
            {
                type = "mystery_box_take";
            }

            Analytics.CustomEvent("ui", new Dictionary<string, object> { { "type", type }, { "screen", type + "_popup" } });

            this.navigationController.CloseView(panelView.viewId);
        }
        /// <summary>
        /// Gem respin: if the crate's respin cost is affordable, it is spent and the spin restarts;
        /// otherwise the currency shop redirect is pushed and the store funnel records this panel
        /// as its source screen.
        /// </summary>
        private void OnRespin()
        {
            int reSpinCost = dataProvider.GetMysteryBoxRespinCost(buildingEntity.mysteryBox.crateId);
            if (dataProvider.HasHardCurrency(reSpinCost))
            {
                hasRespinned = true;
                dataProvider.SpendHardCurrency(reSpinCost);
                ActivateSpinningOnPanel();
                StarSpinning();
            }
            else
            {
                navigationController.PushView("currency_redirect_shop_view");
                StoreFunnelTracker.screen = "mystery_panel";
            }
           
        }
        
        /// <summary>
        /// Reward for a finished rewarded video: a free extra spin that leaves hasRespinned
        /// unchanged, so no gem spend is tracked.
        /// </summary>
        private void OnGiveReward()
        {
            ActivateSpinningOnPanel();
            StarSpinning();
        }
        /// <summary>
        /// A loaded video plays at once. Otherwise the button shows loadingVideo, a five-second
        /// timeout is armed and a load is requested, and whichever of load, failure or timeout
        /// answers removes both handlers.
        /// </summary>
        private void OnRewarded()
        {
            Debug.Log("pressed rewarded button from mysteryBox");
            if (AdsController.instance.rewardBasedVideo.IsLoaded())
            {
                AdsController.instance.ShowRewardVideo(OnGiveReward);
            }
            else
            {

                gameDataContext.SetRewardedButtonState("loadingVideo");
                LeanTween.delayedCall(5.0f, ChangeRewardedState);
                // Removed first, so repeated presses keep one subscription each.
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
                AdsController.instance.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;

                AdsController.instance.RequestRewardedVideo();
            }

            // Analytics goes out on every press, loaded or not, with type rewarded_mystery_box or
            // rewarded_gift_box.
            string screen = "gift_box";

            if(_isMysteryBox)
            {
                screen = "mystery_box";
            }

            Analytics.CustomEvent("ui", new Dictionary<string, object> { { "type", "rewarded_" + screen }, { "screen", screen } });


        }
        /// <summary>
        /// Runs once per request: both handlers are removed, and resetting the button state means
        /// the timeout later finds nothing left loading.
        /// </summary>
        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            gameDataContext.SetRewardedButtonState("watchRewarded");
            AdsController.instance.ShowRewardVideo(OnGiveReward);


        }
        /// <summary>
        /// On load failure it unsubscribes, resets the button and shows the error panel with its
        /// flag true, whereas the timeout path passes false.
        /// </summary>
        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            gameDataContext.SetRewardedButtonState("watchRewarded");
            OnRewardedFailedToPlay();
        }

        private void OnRewardedFailedToPlay()
        {
            ErrorPanelController.Show(this.navigationController, this.gameDataContext, true);
        }
        /// <summary>
        /// Runs five seconds after a load request. The error panel appears only if the respin
        /// button state read from the context is still loadingVideo, meaning neither load nor
        /// failure has answered yet.
        /// </summary>
        private void ChangeRewardedState()
        {
            if (gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_MYSTERYBOX_RESPIN_BUTTON_STATE) == "loadingVideo")
                ErrorPanelController.Show(this.navigationController, this.gameDataContext, false);
            // Handlers are removed in either case, so a load that arrives after the timeout no
            // longer plays a video.
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            gameDataContext.SetRewardedButtonState("watchRewarded");
        }


		/// <summary>
		/// Switches the view to its spinning layout. It hides the close button and the rewarded
		/// container so the player cannot leave or ask for another spin mid-roll, and shows
		/// Spinning... with no sprite or cost.
		/// </summary>
		private void ActivateSpinningOnPanel()
		{
			this.panelView.spinning.SetActive(true);
			this.panelView.houseImage.SetActive(false);
			this.panelView.lockButton2.gameObject.SetActive(false);
			this.panelView.watchAdsText.gameObject.SetActive(true);
			this.panelView.closeButton.gameObject.SetActive(false);
			this.panelView.rewardedContainer.gameObject.SetActive(false);

            // Called here so the box type and title are known before the title is passed to the
            // context below.
            UpdateMysteryBoxUi();

			this.gameDataContext.SetMysteryBoxPanel(null,"Spinning...", string.Empty, _title);
		}

        /// <summary>
        /// A crate is a mystery box when its id matches one of three DataProvider spawn ids; any
        /// other crate is a gift box. The choice sets the title text, a ribbon colour parsed from a
        /// hex string, and the title font size, 70 for mystery and 90 for gift.
        /// </summary>
        void UpdateMysteryBoxUi()
        {
            _isMysteryBox = buildingEntity.mysteryBox.crateId == DataProvider.MYSTERY_BOX_SPAWN_ID ||
                      buildingEntity.mysteryBox.crateId == DataProvider.MYSTERY_BOX_SPAWN_ID2 ||
                      buildingEntity.mysteryBox.crateId == DataProvider.MYSTERY_BOX_SPAWN_ID75;

            _title = _isMysteryBox? "MYSTERY BOX" : "GIFT BOX";

            Color newColor;

            ColorUtility.TryParseHtmlString(_isMysteryBox ? "#2D90ECFF" : "#D42D55FF", out newColor);

            panelView.ribbon.color = newColor;

            this.panelView.title.fontSize = _isMysteryBox ? 70 : 90;
        }

        /// <summary>
        /// Every showing resets the rewarded button and starts a spin straight away, so opening the
        /// panel always performs the first roll.
        /// </summary>
        public void OnViewAppear()
		{

			panelView.IsClosable = false;
			this.gameDataContext.SetRewardedButtonState("watchRewarded");

			ActivateSpinningOnPanel();
			StarSpinning();
		}

		/// <summary>
		/// Schedules RollBox after the spin time and, alongside it, tweens a value from 0 to 15
		/// over the same time, playing a coin sound each time the integer part reaches a new even
		/// number. For example, over 1.5 seconds the integers 0, 2, ... 14 give at most eight
		/// sounds, about one every 0.2 seconds; 15 is odd, so the last step is silent.
		/// </summary>
		private void StarSpinning()
		{
			var previousValue = -1;

            float spinningAnimationLength = dataProvider.HasPurchasedMoreMystery() ? (this.spinningAnimationLength * 0.5f) : this.spinningAnimationLength;

            LeanTween.delayedCall(spinningAnimationLength, RollBox);
            LeanTween.value(0, 15, spinningAnimationLength).setOnUpdate((value) =>
            {
                var intValue = (int)value;
                if (intValue % 2 == 0 && previousValue != intValue)
                {
                    previousValue = intValue;
                    AudioController.Inst.PlayEffect("goldGain", false);
                }
            });
		}
		/// <summary>
		/// Closing the panel is what commits the result: the previous id is cleared and the rolled
		/// building spawned, then the callback is dropped and the respin flag reset, so both must
		/// be set again before the next showing.
		/// </summary>
		public void OnViewDisappear()
		{
            previousBuildingId = string.Empty;
			SpawnSelectedBuilding();
			this.callback = null;
			hasRespinned = false;
		}

		/// <summary>
		/// Stores the entity to open and clears the previous id, so the entity's first roll starts
		/// without one.
		/// </summary>
		public void PassBuildingEntity(Entitas.Entity ent, WorldType worldType)
		{
			buildingEntity = ent;
            previousBuildingId = string.Empty;
		}
		public void SetCallBack(Action<bool, BuildingVO, Entitas.Entity, string> callback)
		{
			this.callback = callback;
		}
        /// <summary>
        /// The raw random pick is stored in previousBuildingId before GetProperBuildingId may raise
        /// it, so the next roll receives the unraised id. After the result is shown, a gem respin
        /// is tracked with the building type, id, level plus one and the respin price, and only
        /// then does the panel become closable.
        /// </summary>
        void RollBox()
        {
            string id = GetProperBuildingId(previousBuildingId = dataProvider.ChooseRandomBuildingFromMysteryBox(buildingEntity.mysteryBox.crateId, previousBuildingId, World.ActiveWorld));
            building = dataProvider.GetBuildingById(id);

            ShowUIResult();
            if (hasRespinned)
            {
                int price = dataProvider.GetMysteryBoxRespinCost(buildingEntity.mysteryBox.crateId);

                EconomyTracker.TrackGemSpendForRespin(building.buildingType, building.id, building.level + 1, price);
            }

            panelView.IsClosable = true;
        }
        /// <summary>
        /// Applies the purchased better-crate tiers. The list starts with the level 0 and 1
        /// residential ids of the three worlds, and the highest owned tier from four to seven adds
        /// levels from 2 up to its own cap. Each owned tier from three to seven then, in order,
        /// replaces an empty or listed id with its level in the active world, so one pick can climb
        /// several steps. Example: tiers three and four owned, First world, pick residential_1;
        /// tier three gives residential_2, which tier four's list holds, so residential_3 is
        /// returned.
        /// </summary>
        private string GetProperBuildingId(string buildingId)
        {
            List<string> tierThreeBuildIds = new List<string> { "residential_0", "residential_1", "sunset_residential_0", "sunset_residential_1", "winter_residential_0", "winter_residential_1" };
             
            if(dataProvider.HasPurchasedTierSevenBetterCratesIncrease())
            {
                tierThreeBuildIds.Add("residential_5");
                tierThreeBuildIds.Add("sunset_residential_5");
                tierThreeBuildIds.Add("winter_residential_5");
                tierThreeBuildIds.Add("residential_4");
                tierThreeBuildIds.Add("sunset_residential_4");
                tierThreeBuildIds.Add("winter_residential_4");
                tierThreeBuildIds.Add("residential_3");
                tierThreeBuildIds.Add("sunset_residential_3");
                tierThreeBuildIds.Add("winter_residential_3");
                tierThreeBuildIds.Add("residential_2");
                tierThreeBuildIds.Add("sunset_residential_2");
                tierThreeBuildIds.Add("winter_residential_2");
            }
            else if ( dataProvider.HasPurchasedTierSixBetterCratesIncrease())
            {
                tierThreeBuildIds.Add("residential_4");
                tierThreeBuildIds.Add("sunset_residential_4");
                tierThreeBuildIds.Add("winter_residential_4");
                tierThreeBuildIds.Add("residential_3");
                tierThreeBuildIds.Add("sunset_residential_3");
                tierThreeBuildIds.Add("winter_residential_3");
                tierThreeBuildIds.Add("residential_2");
                tierThreeBuildIds.Add("sunset_residential_2");
                tierThreeBuildIds.Add("winter_residential_2");
            }
            else if (dataProvider.HasPurchasedTierFiveBetterCratesIncrease())
            {
                tierThreeBuildIds.Add("residential_3");
                tierThreeBuildIds.Add("sunset_residential_3");
                tierThreeBuildIds.Add("winter_residential_3");
                tierThreeBuildIds.Add("residential_2");
                tierThreeBuildIds.Add("sunset_residential_2");
                tierThreeBuildIds.Add("winter_residential_2");
            }
            else if (dataProvider.HasPurchasedTierFourBetterCratesIncrease())
            {
                tierThreeBuildIds.Add("residential_2");
                tierThreeBuildIds.Add("sunset_residential_2");
                tierThreeBuildIds.Add("winter_residential_2");
            }


            if (dataProvider.HasPurchasedTierThreeBetterCratesIncrease())
            {
                if (string.IsNullOrEmpty(buildingId) || tierThreeBuildIds.Contains(buildingId))
                {
                    // An unknown world leaves the id unchanged; the replacement follows the active
                    // world, not the world of the picked id.
                    switch (World.ActiveWorld)
                    {
                        case WorldType.First:
                            buildingId = "residential_2";
                            break;
                        case WorldType.Second:
                            buildingId = "sunset_residential_2";
                            break;
                        case WorldType.Third:
                            buildingId = "winter_residential_2";
                            break;
                        default:
                            break;
                    }
                }
            }
            if (dataProvider.HasPurchasedTierFourBetterCratesIncrease())
            {
                if (string.IsNullOrEmpty(buildingId) || tierThreeBuildIds.Contains(buildingId))
                {
                    switch (World.ActiveWorld)
                    {
                        case WorldType.First:
                            buildingId = "residential_3";
                            break;
                        case WorldType.Second:
                            buildingId = "sunset_residential_3";
                            break;
                        case WorldType.Third:
                            buildingId = "winter_residential_3";
                            break;
                        default:
                            break;
                    }
                }
            }
            if (dataProvider.HasPurchasedTierFiveBetterCratesIncrease())
            {
                if (string.IsNullOrEmpty(buildingId) || tierThreeBuildIds.Contains(buildingId))
                {
                    switch (World.ActiveWorld)
                    {
                        case WorldType.First:
                            buildingId = "residential_4";
                            break;
                        case WorldType.Second:
                            buildingId = "sunset_residential_4";
                            break;
                        case WorldType.Third:
                            buildingId = "winter_residential_4";
                            break;
                        default:
                            break;
                    }
                }
            }

            if (dataProvider.HasPurchasedTierSixBetterCratesIncrease())
            {
                if (string.IsNullOrEmpty(buildingId) || tierThreeBuildIds.Contains(buildingId))
                {
                    switch (World.ActiveWorld)
                    {
                        case WorldType.First:
                            buildingId = "residential_5";
                            break;
                        case WorldType.Second:
                            buildingId = "sunset_residential_5";
                            break;
                        case WorldType.Third:
                            buildingId = "winter_residential_5";
                            break;
                        default:
                            break;
                    }
                }
            }
            if (dataProvider.HasPurchasedTierSevenBetterCratesIncrease())
            {
                if (string.IsNullOrEmpty(buildingId) || tierThreeBuildIds.Contains(buildingId))
                {
                    switch (World.ActiveWorld)
                    {
                        case WorldType.First:
                            buildingId = "residential_6";
                            break;
                        case WorldType.Second:
                            buildingId = "sunset_residential_6";
                            break;
                        case WorldType.Third:
                            buildingId = "winter_residential_6";
                            break;
                        default:
                            break;
                    }
                }
            }

            return buildingId;
        }

		/// <summary>
		/// Swaps the spinner for the result and brings back the close button and rewarded
		/// container. If the provider reports the rolled building is the crate's maximum,
		/// lockButton2 replaces the watch-ads text. The context receives the building sprite by
		/// level and world, its display name, the respin cost as text and the box title.
		/// </summary>
		private void ShowUIResult()
		{
			this.panelView.spinning.SetActive(false);
			this.panelView.houseImage.SetActive(true);

			this.panelView.closeButton.gameObject.SetActive(true);
			this.panelView.rewardedContainer.gameObject.SetActive(true);
			if (dataProvider.IsChosenMaxBuildingFromMysteryBox(buildingEntity.mysteryBox.crateId, building.id))
			{
				this.panelView.lockButton2.gameObject.SetActive(true);
				this.panelView.watchAdsText.gameObject.SetActive(false);
			}
			else
			{
				this.panelView.lockButton2.gameObject.SetActive(false);
				this.panelView.watchAdsText.gameObject.SetActive(true);
			}

			Sprite sprite = BuildingImageFactory.Instance.GetBuildingImage(building.level, building.worldType);

            this.gameDataContext.SetMysteryBoxPanel(sprite, building.displayName, dataProvider.GetMysteryBoxRespinCost(buildingEntity.mysteryBox.crateId).ToString(), _title);
            AudioController.Inst.PlayEffect("landUnlocked", false);
		}

		/// <summary>
		/// Requires an entity, a rolled building and a mysteryBox still on the entity; because the
		/// component is removed first, a second call does nothing. The building's properties are
		/// added to the entity, and the callback, if set, is told success true with the effect name
		/// mysteryOpenFX.
		/// </summary>
		public void SpawnSelectedBuilding()
		{
			if (buildingEntity != null && building != null && buildingEntity.hasMysteryBox)
			{
				buildingEntity.RemoveMysteryBox();
			 	building.AddBuildingProperties(buildingEntity);
				if (callback != null)
                {
                    callback(true, building, buildingEntity, "mysteryOpenFX");
                }
			}
		}
    }
}
