/*
 * Sells the remove-ads store item. When the panel is shown it fetches the item's price, and the
 * buy button starts a purchase through the store provider behind a loading panel. The store
 * provider's callbacks split the work: OnItemCompletePurchase grants remove ads, refreshes the
 * button and persists player data; OnPurchaseComplete closes the loading panel and sends the
 * transaction to the purchase verifier; OnItemPurchaseFailure shows a failure popup. Items
 * reported as restored during the fetch are granted the same way.
 */
using System;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.UI;
using BrataRen.DungeonRaiders.Shopping;
using UnityEngine;
using UnityEngine.Events;

namespace BrataRen.CityMerge.UI
{
    public class RemoveAdsPanelController : IUIController
    {
        private UINavigationController navigationController;
        private RemoveAdsPanelView panelView;
        private GameDataContext gameDataContext;
        private DataProvider dataProvider;
        private RemoveAdsPanelController _fasterCratesController;
        

        /// <summary>
        /// Store id used for the purchase request, the price lookup and restore matching.
        /// </summary>
        string itemId = "mergegems_removeads";
        private StoreProvider storeProvider;
        private PurchaseVerifier verifier;

        public RemoveAdsPanelController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            this.gameDataContext = gameDataContext;
            this.navigationController = navigationController;
            this.storeProvider = ServiceLocator.Instance.GetService<StoreProvider>();
            this.dataProvider = ServiceLocator.Instance.GetService<DataProvider>();


            this.panelView = this.navigationController.GetRegisteredView<RemoveAdsPanelView>("remove_ads_popup");
            this.navigationController.RegisterController(this, "remove_ads_popup");
            this.verifier = new PurchaseVerifier();

            this.panelView.BindOnCloseButton(this.OnPanelClose);
            this.panelView.BindOnBuyRemoveAdsButton(this.OnRemoveAds);
        }

        private void OnPanelClose()
        {
            this.navigationController.CloseView(panelView.viewId);
        }

        private void OnRemoveAds()
        {
            // The loading panel pushed here is closed by the success or the failure callback.
            this.navigationController.PushView("loading_panel");
            this.storeProvider.PurchaseStoreItemWithID(itemId, OnItemCompletePurchase, OnItemPurchaseFailure, OnPurchaseComplete);
        }
        private bool ConfirmCallback(StoreItemData storeItem)
        {
            return true;
        }


        /// <summary>
        /// Success is tracked and verification begins; the verifier's answer does not undo the
        /// grant, and a failed check only marks the player through TrackerPayload.
        /// </summary>
        private void OnPurchaseComplete(StoreItemData product, string transactionId)
        {

            StoreFunnelTracker.Track("success");

            this.navigationController.CloseView("loading_panel");
            VerifyPurchase(product, transactionId);
        }

        /// <summary>
        /// On failure the funnel records fail, the loading panel closes and an info popup reports
        /// the failed purchase, while this panel stays open.
        /// </summary>
        private void OnItemPurchaseFailure(StoreError storeError)
        {
            StoreFunnelTracker.Track("fail");

            this.navigationController.CloseView("loading_panel");
            gameDataContext.SetInfoPopup("Purchase Failed!", "Sorry, purchase failed.");
            this.navigationController.PushView("info_panel");
        }

        /// <summary>
        /// Grants only for the remove-ads id: it shows a success popup, enables the flag, refreshes
        /// the button and saves player data. Any other id just closes the panel, and the method
        /// always returns true.
        /// </summary>
        private bool OnItemCompletePurchase(StoreItemData product)
        {
            if (product.id == "mergegems_removeads")
            {

                gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED REMOVE ADS");
                this.navigationController.PushView("info_panel");

                dataProvider.EnableRemoveAds();
                gameDataContext.UpdateRemoveAdsButton();

                dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                
            }

            this.navigationController.CloseView(panelView.viewId);
            return true;
        }
        /// <summary>
        /// If the fetch fails, the panel closes and an error popup appears instead; on success the
        /// fetched price text is written into the view.
        /// </summary>
        private void OnItemFetched(bool success)
        {
            this.navigationController.CloseView("loading_panel");
            if (!success)
            {

                this.OnPanelClose();

                gameDataContext.SetInfoPopup("ERROR", "COULD NOT FETCH\nDATA FROM STORE");
                this.navigationController.PushView("info_panel");
                return;
            }
            Debug.Log("@@@ Restored items!");
            StoreItemData storeItemData = this.storeProvider.GetStoreItemWithID(itemId);

            panelView.priceText.text = storeItemData.priceText;
        }
        /// <summary>
        /// Restored purchases with other ids are ignored; a match is granted exactly like a new
        /// purchase, but without a popup.
        /// </summary>
        private void ProcessRestoredItem(string restoredId)
        {
            Debug.Log("Resting items with id: " + restoredId);
            if (restoredId == itemId)
            {
                Debug.Log("Processing restored item with id: " + itemId);
                dataProvider.EnableRemoveAds();
                gameDataContext.UpdateRemoveAdsButton();
                dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
            }
        }
        private void VerifyPurchase(StoreItemData storeItem, string transactionId)
        {
            GGLogger.GetLogWriter("Global").Info("VerifyPurchase");
            this.verifier.VerifyPurchase(storeItem, transactionId, (obj) =>
            {
                if (obj)
                {
                    GGLogger.GetLogWriter("Global").Info("Purchase verified");
                }
                else
                {
                    TrackerPayload.MarkAsRevenueCheater();
                }
            });

        }
        public void OnViewAppear()
        {
            // The loading panel covers the fetch and is closed by OnItemFetched.
            storeProvider.FetchStoreItem(OnItemFetched, ProcessRestoredItem);
            this.navigationController.PushView("loading_panel");
        }

        public void OnViewDisappear()
        {
           
        }
    }
}
