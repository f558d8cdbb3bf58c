using System;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using GoogleMobileAds.Api;
using UnityEngine;

namespace BrataRen.CityMerge.UI
{
    /// <summary>
    /// The building shop of one land. A bought building is paid in the land's currency, its price
    /// rises with each purchase, and it drops onto the board as a purchased crate. One item at a
    /// time is free for a rewarded video, and the gift box is free when it has replenished.
    /// </summary>
    public class ShopPanelController : IUIController
    {
        /// <summary>
        /// True while a rewarded video runs, so the pause the video causes pays no offline
        /// earnings.
        /// </summary>
        public static bool IsWatchingRewardingVideo;

        private readonly UINavigationController navigationController;
        private readonly World world;
        private readonly GameDataContext gameDataContext;
        private readonly SoftCurrencyGenerationController softCurrencyGenerationController;
        private readonly ShopPanelView panelView;
        private readonly DataProvider dataProvider;
        private string rewardedBuildingId;

        public ShopPanelController(UINavigationController navigationController, World world, GameDataContext gameDataContext, SoftCurrencyGenerationController softCurrencyGenerationController)
        {
            this.navigationController = navigationController;
            this.world = world;
            this.gameDataContext = gameDataContext;
            this.softCurrencyGenerationController = softCurrencyGenerationController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            // The same names as World.GetWorldTypeString gives for the active land.
            string viewId = "shop_panel_view" + (world.Type == WorldType.First ? string.Empty : "_" + world.Type.ToString().ToLower());
            panelView = navigationController.GetRegisteredView<ShopPanelView>(viewId);
            navigationController.RegisterController(this, viewId);
            panelView.GameDataContext = gameDataContext;

            panelView.BindOnItemClickedHandler(OnBuyItem);
            panelView.BindOnItemRewardedClickedHandler(OnRewardedItem);
            panelView.BindOnMysterBoxClickedHandler(OnGiftBox);
            panelView.BindResidentialButtonHandler(isOn => OnTab(BuildingType.Residential, isOn));
            panelView.BindCommercialButtonHandler(isOn => OnTab(BuildingType.Commercial, isOn));
            panelView.BindServicesButtonHandler(isOn => OnTab(BuildingType.Service, isOn));
            panelView.BindCloseButtonHandler(() => navigationController.CloseView(panelView.viewId));
        }

        private void OnTab(BuildingType type, bool isOn)
        {
            if (isOn)
            {
                gameDataContext.UpdateAllShopDataForBuildingType(type);
            }
        }

        private BuildingVO GetItemBuilding(ShopItemController item)
        {
            return dataProvider.GetBuildingById(gameDataContext.GetValue<string>(item.ContextPath + ".id"));
        }

        /// <summary>
        /// Nothing is spent when the land's currency is short or the board has no room for the
        /// crate.
        /// </summary>
        private void OnBuyItem(ShopItemController item)
        {
            BuildingVO building = GetItemBuilding(item);
            float cost = dataProvider.GetPurchaseCostOfBuildingId(building.id);
            if (cost > dataProvider.GetPlayerSoftCurrency(world.Type) || !SpawnBuilding(building))
            {
                return;
            }
            dataProvider.AddSoftCurrency(-cost, world.Type);
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            int purchases;
            playerData.buildingPurchaseCount.TryGetValue(building.id, out purchases);
            playerData.buildingPurchaseCount[building.id] = purchases + 1;
            dataProvider.PersistPlayerData();
            EconomyTracker.SpendSoftCurrency(building.buildingType, building.id, building.level + 1, cost);
            RefreshItems(building.buildingType);
        }

        private bool SpawnBuilding(BuildingVO building)
        {
            return world.CrateSpawnController.SpawnCrate(building, true, DataProvider.CRATE_NORMAL_RESIDENTIAL_ID, true);
        }

        private void RefreshItems(BuildingType type)
        {
            gameDataContext.UpdateBuildingCostsForShop(type);
            gameDataContext.SetItemsAvailableInShop(type);
        }

        private void OnRewardedItem(ShopItemController item)
        {
            rewardedBuildingId = GetItemBuilding(item).id;
            if (AdsController.instance.rewardBasedVideo.IsLoaded())
            {
                ShowRewardVideo();
            }
            else
            {
                gameDataContext.SetRewardedButtonState("loadingVideo");
                LeanTween.delayedCall(5f, ChangeRewardedState);
                // Removed first, so repeated presses keep one subscription each.
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
                AdsController.instance.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
                AdsController.instance.RequestRewardedVideo();
            }
        }

        private void ShowRewardVideo()
        {
            IsWatchingRewardingVideo = true;
            AdsController.instance.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            AdsController.instance.ShowRewardVideo(OnGiveReward);
        }

        /// <summary>
        /// The free building does not count as a purchase; the next free item comes from the
        /// advanced rewarded state.
        /// </summary>
        private void OnGiveReward()
        {
            BuildingVO building = dataProvider.GetBuildingById(rewardedBuildingId);
            if (!SpawnBuilding(building))
            {
                return;
            }
            gameDataContext.NextPlayerRewardedState();
            dataProvider.PersistPlayerData();
            RefreshItems(building.buildingType);
        }

        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            gameDataContext.SetRewardedButtonState("watchRewarded");
            ShowRewardVideo();
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            gameDataContext.SetRewardedButtonState("watchRewarded");
            ErrorPanelController.Show(navigationController, gameDataContext, true);
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            AdsController.instance.rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            IsWatchingRewardingVideo = false;
        }

        private void ChangeRewardedState()
        {
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            // No video has loaded: the rewarded buttons still show their shared loading state.
            if (gameDataContext.GetValue<string>(GameDataContext.UI_REWARDED_DOUBLE_GOLD_PRODUCTION_BUTTON_STATE) == "loadingVideo")
            {
                ErrorPanelController.Show(navigationController, gameDataContext);
            }
            gameDataContext.SetRewardedButtonState("watchRewarded");
        }

        /// <summary>
        /// The gift box drops as a crate whose building is drawn when it is opened.
        /// </summary>
        private void OnGiftBox()
        {
            BuildingVO building = dataProvider.GetBuildingDataByTypeAndLevel(BuildingType.Residential, world.Type, 0);
            if (world.GiftBoxReplenishController.ReadyForClaim &&
                world.CrateSpawnController.SpawnCrate(building, true, DataProvider.GIFT_BOX_SHOP_ID, true))
            {
                world.GiftBoxReplenishController.ClaimMisteryBox();
            }
        }

        public void OnViewAppear()
        {
            gameDataContext.UpdateAllShopDataForBuildingType(BuildingType.Residential);
            gameDataContext.UpdateMysteryBoxData();
            world.GiftBoxReplenishController.OnViewOpened(panelView);
        }

        /// <summary>
        /// What the shop showed becomes the baseline of its new item badge.
        /// </summary>
        public void OnViewDisappear()
        {
            AdsController.instance.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            AdsController.instance.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            world.GiftBoxReplenishController.OnViewClosed();
            softCurrencyGenerationController.OnShopClosed();
        }
    }
}
