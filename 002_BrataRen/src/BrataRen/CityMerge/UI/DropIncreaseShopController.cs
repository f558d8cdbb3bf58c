/*
 * Sells one permanent store item, the crate drop increase, through StoreProvider and reports each
 * step to DropBoostFunnelTracker. Opening the view pushes a loading panel and fetches store data.
 * The fetch callback closes the loading panel and then either shows the price or replaces the shop
 * with an error popup. The fetch also receives a callback for restored purchases. Pressing
 * purchase pushes the loading panel again and hands confirm, failure and success callbacks to the
 * store. Success grants the item through DataProvider, persists player data and then checks the
 * receipt with PurchaseVerifier.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI.Views;
using BrataRen.DungeonRaiders.Shopping;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.UI;
using UnityEngine;

namespace BrataRen.CityMerge.UI
{
    public class DropIncreaseShopController : IUIController
    {
        /// <summary>
        /// The store product id used for fetching, for buying and for matching restored purchases.
        /// </summary>
        public const string itemId = "mergegems_permanent_crate_2x";
        private UINavigationController navigationController;
        private DropIncreaseShopView panelView;

        private GameDataContext gameDataContext;
        private StoreProvider storeProvider;
        private DataProvider dataProvider;
        private PurchaseVerifier verifier;

        public DropIncreaseShopController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            this.gameDataContext = gameDataContext;
            this.navigationController = navigationController;

            panelView = navigationController.GetRegisteredView<DropIncreaseShopView>("drop_increase_shop_panel");
            navigationController.RegisterController(this, "drop_increase_shop_panel");
            storeProvider = ServiceLocator.Instance.GetService<StoreProvider>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            verifier = new PurchaseVerifier();

            panelView.BindOnCloseButton(OnPanelClose);
            panelView.BindOnPurchaseButton(OnPurchase);
        }

        private void OnPanelClose()
        {
            DropBoostFunnelTracker.Track("cancel");
            navigationController.CloseView(panelView.viewId);
        }

        private void OnPurchase()
        {
            DropBoostFunnelTracker.Track("itemClicked");
            navigationController.PushView("loading_panel");
            // Both FailureCallback and SuccessCallabck close the loading panel pushed here.
            storeProvider.PurchaseStoreItemWithID(itemId, ConfirmCallback, FailureCallback, SuccessCallabck);
        }

        public void OnViewAppear()
        {
            BrataRen.Framework.Logger.GGLogger.GetLogWriter("Global").Critical("@@@ DROP INCREASE FETCH!");
            DropBoostFunnelTracker.Track("storeOpen");
            navigationController.PushView("loading_panel");
            // ProcessRestoredItem is handed to the fetch so that a restored purchase of this item
            // is applied.
            storeProvider.FetchStoreItem(OnItemFetched, ProcessRestoredItem);
        }

        public void OnViewDisappear()
        {

        }

        private void OnItemFetched(bool success)
        {
            // The loading panel is closed first so it does not stay over either the shop or the
            // error popup.
            navigationController.CloseView("loading_panel");
            if (!success)
            {
                Debug.Log("@@@ Restored items fail!");

                // On failure the shop closes before the info popup is pushed, leaving the error
                // popup in its place.
                navigationController.CloseView(panelView.viewId);

                DropBoostFunnelTracker.Track("fail");
                gameDataContext.SetInfoPopup("ERROR", "COULD NOT FETCH\nDATA FROM STORE", "off");
                navigationController.PushView("info_panel");
            }
            else
            {
                StoreItemData storeItem = storeProvider.GetStoreItemWithID(itemId);
                
                // The store's price text is written to the data context for the view to display.
                gameDataContext.SetDropIncreaseCost(storeItem.priceText);
            }
        }

        private void ProcessRestoredItem(string restoredId)
        {
            Debug.Log($"Resting items with id: {restoredId}");
            // Any other restored id is only logged.
            if (restoredId == DropIncreaseShopController.itemId)
            {
                Debug.Log($"Processing restored item with id: {DropIncreaseShopController.itemId}");
                dataProvider.SetPurchasedDropIncrease(true);
                // Owning this item also enables remove-ads, here and in SuccessCallabck.
                dataProvider.EnableRemoveAds();
            }
        }

        private bool ConfirmCallback(StoreItemData storeItem)
        {
            // Approves every item by returning true.
            return true;
        }

        private void FailureCallback(StoreError error)
        {
            DropBoostFunnelTracker.Track("fail");
            navigationController.CloseView("loading_panel");
            navigationController.CloseView(panelView.viewId);
            // Reuses the info panel for the error; its popup fields are set before the view is
            // pushed.
            gameDataContext.SetInfoPopup("ERROR", "SOMETHING WENT\nWRONG", "off");
            navigationController.PushView("info_panel");
        }

        private void SuccessCallabck(StoreItemData storeItem, string receipt)
        {
            navigationController.CloseView("loading_panel");
            navigationController.CloseView(panelView.viewId);

            gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nDROP INCREASE", "off");
            navigationController.PushView("info_panel");

            dataProvider.SetPurchasedDropIncrease(true);
            dataProvider.EnableRemoveAds();
            // Persisted after both flags are set, so the save follows the grant.
            dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
            // The cast throws InvalidCastException if the navigation controller is of any other
            // type. The call refreshes the progress button indicator after the grant.
            MergeCityNavigationController controller = (MergeCityNavigationController)navigationController;
            controller.CheckProgressButtonIndicatorState();

            DropBoostFunnelTracker.Track("success");

            // Verification runs only after the grant and the popup, and its result does not undo
            // either of them.
            VerifyPurchase(storeItem, receipt);
        }

        private void VerifyPurchase(StoreItemData storeItem, string receiptId)
        {
            GGLogger.GetLogWriter("Global").Info("VerifyPurchase");

            verifier.VerifyPurchase(storeItem, receiptId, (obj) =>
            {
                // A false result marks the player through TrackerPayload; a true result is only
                // logged.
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
    }
}
