/*
 * Runs the in-app currency shop: it lists store items, buys real-money items and applies restored
 * purchases to the saved player data. The constructor pulls the store and data services from the
 * service locator, finds the scene's navigation controller and binds the view's item and close
 * buttons. Appearing starts a store fetch behind a loading panel. Clicking an item hands the store
 * provider three callbacks: one grants the product, one handles failure and one tracks success and
 * verifies the receipt. Restored ids go through ProcessRestoredItem, and the _ignorePopup flag
 * lets RestorePurchases reuse the fetch path without its loading and error popups.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.Tutorial;
using BrataRen.CityMerge.UI.Views;
using BrataRen.DungeonRaiders.Shopping;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.UI;
using Game.Scripts.Controllers.UI.Panels;
using UnityEngine;

namespace BrataRen.CityMerge.UI
{
    public class
        CurrencyShopPanelController : IUIController
    {
        #region Member Varaibles

        private DataProvider dataProvider;
        private GameDataContext gameDataContext;
        private UINavigationController navigationController;
        private StoreProvider storeProvider;
        private CurrencyShopPanelView currShopView;
        private PurchaseVerifier verifier;
        /// <summary>
        /// True only while a fetch started by RestorePurchases is pending. It stops OnItemFetched
        /// from closing a loading panel that was never pushed and from showing its error popup. It
        /// is cleared when a fetch finishes, on close and on disappear.
        /// </summary>
        private bool _ignorePopup =false;

        #endregion

        #region public Properties

        /// <summary>
        /// Must be set before restored items arrive, because ProcessRestoredItem calls
        /// OnTutorialComplete on it for every restored id.
        /// </summary>
        public TutorialScriptLibrary TutorialScriptLibrary { get; set; }

        #endregion

        #region Constructors

        public CurrencyShopPanelController(
            GameDataContext gameDataContext)
        {
            this.gameDataContext = gameDataContext;

            storeProvider = ServiceLocator.Instance.GetService<StoreProvider>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            // Takes the first UINavigationController found in the scene, so one must exist before
            // this controller is built. The casts in the purchase and restore paths also require
            // it to be a MergeCityNavigationController.
            navigationController = GameObject.FindObjectOfType<UINavigationController>();
            currShopView = navigationController.GetRegisteredView<CurrencyShopPanelView>("currency_shop_view");

            navigationController.RegisterController(this, "currency_shop_view");

            verifier = new PurchaseVerifier();
            BindButtonHandlers();
        }

        private void BindButtonHandlers()
        {
            currShopView.BindOnItemClickedHandler(OnShopItemClicked);
            currShopView.BindCloseButtonHandler(OnCloseButtonPressed);
        }

        #endregion

        #region Core Logic

        private void OnShopItemClicked(ShopItemController itemController)
        {
            // The id is read from the data context at the item's context path with ".id" appended,
            // and that id drives both the tracking and the currency lookup.
            string id = gameDataContext.GetValue<string>(itemController.ContextPath + ".id");
            GGLogger.GetLogWriter("Global").Info($"Attempting to purchase the item with id: {id}");

            // The tracker's static item is set before the click event is tracked; the success and
            // fail events later in this flow do not change it.
            StoreFunnelTracker.item = id;
            StoreFunnelTracker.Track("itemClicked");
            PriceCurrency currencyType = dataProvider.GetItemCurrencyType(id);
            
            // Only real-money items start a purchase; any other currency type falls through the
            // switch, so after tracking the click does nothing more.
            switch (currencyType)
            {               
                case PriceCurrency.RealMoney:
                    DoShopPurchaseProcess(id);
                    break;
            }
        }

        private void DoShopPurchaseProcess(string itemId)
        {
            // The loading panel pushed here is closed by each of the purchase callbacks: grant,
            // failure and success tracking.
            navigationController.PushView("loading_panel");
            // OnItemCompletePurchase grants the product, OnItemPurchaseFailure reports an error,
            // and OnPurchaseComplete tracks success and verifies the transaction.
            storeProvider.PurchaseStoreItemWithID(itemId, OnItemCompletePurchase, OnItemPurchaseFailure, OnPurchaseComplete);
        }

        /// <summary>
        /// Tracks success, closes the loading panel and passes the product with its transaction id
        /// to the verifier; granting is left to OnItemCompletePurchase.
        /// </summary>
        private void OnPurchaseComplete(StoreItemData product, string transactionId)
        {
            StoreFunnelTracker.Track("success");
            navigationController.CloseView("loading_panel");
            VerifyPurchase(product, transactionId);
        }

        private void OnItemPurchaseFailure(StoreError storeError)
        {
            StoreFunnelTracker.Track("fail");
            navigationController.CloseView("loading_panel");
            // The popup text is set in the data context before info_panel is pushed, so the panel
            // shows this failure message.
            gameDataContext.SetInfoPopup("Purchase Failed!", "Sorry, purchase failed.", "off");
            navigationController.PushView("info_panel");
        }

        /// <summary>
        /// Grants a bought product by its id: it shows a success popup, sets the product's flag or
        /// crate tier, turns on ad removal and refreshes the progress button indicator. After the
        /// switch it closes the shop, refreshes the store list, saves player data and updates the
        /// starter pack button image. It always returns true, even for an id that no case matches;
        /// such an id gets no popup and no grant, but the shop still closes and player data is
        /// still saved.
        /// </summary>
        private bool OnItemCompletePurchase(StoreItemData product)
        {
            // Direct cast: it throws InvalidCastException if the navigation controller is not a
            // MergeCityNavigationController.
            var mergeCityNavController = (MergeCityNavigationController)navigationController;
            var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            navigationController.CloseView("loading_panel");
            switch (product.id)
            {
                case "mergegems_permanent_crate_2x":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nFASTER CRATES");
                    navigationController.PushView("info_panel");
                    dataProvider.SetPurchasedDropIncrease(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;

                case "mergegems_permanent_crate_4x":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nFASTER CRATES");
                    navigationController.PushView("info_panel");
                    dataProvider.SetPurchasedDropIncrease4X(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_mystery_chance":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nMORE MYSTERY");
                    navigationController.PushView("info_panel");
                    // Sets the flag on the default player data fetched by key and persists that
                    // data straight away.
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").PurchasedMoreMysteryBooster = true;
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;

                case "mergegems_permanent_mystery_chance_tier2":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nMORE MYSTERY");
                    navigationController.PushView("info_panel");
                    dataProvider.SetPurchasedMoreMystery75(true);
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;

                // Each better-crate tier case writes its tier straight over the stored one and
                // saves. It then sets the unlockMoreMysteryNotification flag, which OnViewAppear
                // later clears, and raises OnBetterCratesPurchaseHandler with the tier just
                // stored, if there are subscribers.
                case "mergegems_permanent_crate_tier2":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                    navigationController.PushView("info_panel");
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierTwo;
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    dataStore.SetBool("unlockMoreMysteryNotification", true);

                    if (OnBetterCratesPurchaseHandler != null)
                        OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                            .BetterCrateType);
                    break;

                case "mergegems_permanent_crate_tier3":
                    gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                    navigationController.PushView("info_panel");
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierThree;
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    dataStore.SetBool("unlockMoreMysteryNotification", true);

                    if (OnBetterCratesPurchaseHandler != null)
                        OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                            .BetterCrateType);
                    break;
                    
                case "mergegems_permanent_crate_tier4":
                        gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                        navigationController.PushView("info_panel");
                        dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierFour;
                        dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                        mergeCityNavController.CheckProgressButtonIndicatorState();
                        dataProvider.EnableRemoveAds();
                        dataStore.SetBool("unlockMoreMysteryNotification", true);
    
                        if (OnBetterCratesPurchaseHandler != null)
                            OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                                .BetterCrateType);
                        break;
                        
                case "mergegems_permanent_crate_tier5":
                        gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                        navigationController.PushView("info_panel");
                        dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierFive;
                        dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                        mergeCityNavController.CheckProgressButtonIndicatorState();
                        dataProvider.EnableRemoveAds();
                        dataStore.SetBool("unlockMoreMysteryNotification", true);
    
                        if (OnBetterCratesPurchaseHandler != null)
                            OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                                .BetterCrateType);
                        break;
                        
                 case "mergegems_permanent_crate_tier6":
                        gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                        navigationController.PushView("info_panel");
                        dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierSix;
                        dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                        mergeCityNavController.CheckProgressButtonIndicatorState();
                        dataProvider.EnableRemoveAds();
                        dataStore.SetBool("unlockMoreMysteryNotification", true);
    
                        if (OnBetterCratesPurchaseHandler != null)
                            OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                                .BetterCrateType);
                        break;
                        
                  case "mergegems_permanent_crate_tier7":
                        gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED PERMANENT\nBETTER CRATES");
                        navigationController.PushView("info_panel");
                        dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierSeven;
                        dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                        mergeCityNavController.CheckProgressButtonIndicatorState();
                        dataProvider.EnableRemoveAds();
                        dataStore.SetBool("unlockMoreMysteryNotification", true);
    
                        if (OnBetterCratesPurchaseHandler != null)
                            OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                                .BetterCrateType);
                        break;   
            }
            navigationController.CloseView(currShopView.viewId);
            gameDataContext.UpdateCurrencyStoreList();
            // Player data is saved here for every product, which also stores the flags set through
            // the setter calls in the cases above.
            dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
            gameDataContext.SetStarterpackButtonImageState();
            return true;
        }

        /// <summary>
        /// Applies one restored purchase id to player data without any popup. Then, for every id,
        /// matched or not, it raises OnBetterCratesPurchaseHandler with the stored tier, refreshes
        /// the remove-ads button and completes the "Shop_completed" tutorial step.
        /// </summary>
        private void ProcessRestoredItem(string restoredId)
        {
            var mergeCityNavController = (MergeCityNavigationController)navigationController;
            var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            Debug.Log("Resting items with id: " + restoredId);
            //start from one for not lowering the existing permanent purchases
            BetterCrateType bcType = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType;
            // bcType starts from the saved tier, so restoring a crate tier never lowers it; the
            // comparisons rely on the enum's order. For example, with TierFive saved, restoring
            // tier three keeps TierFive, while restoring tier seven raises it to TierSeven.
            switch (restoredId)
            {
                case "mergegems_permanent_crate_2x":
                    dataProvider.SetPurchasedDropIncrease(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;

                case "mergegems_permanent_crate_4x":
                    dataProvider.SetPurchasedDropIncrease4X(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_mystery_chance":
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").PurchasedMoreMysteryBooster = true;
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_mystery_chance_tier2":
                    dataProvider.SetPurchasedMoreMystery75(true);
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    break;

                case "mergegems_permanent_crate_tier2":
                    bcType = bcType > BetterCrateType.TierTwo ? bcType : BetterCrateType.TierTwo;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;

                case "mergegems_permanent_crate_tier3":
                    bcType = bcType > BetterCrateType.TierThree ? bcType : BetterCrateType.TierThree;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_crate_tier4":
                    bcType = bcType > BetterCrateType.TierFour ? bcType : BetterCrateType.TierFour;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_crate_tier5":
                    bcType = bcType > BetterCrateType.TierFive ? bcType : BetterCrateType.TierFive;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_crate_tier6":
                    bcType = bcType > BetterCrateType.TierSix ? bcType : BetterCrateType.TierSix;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;
                    
                case "mergegems_permanent_crate_tier7":
                    bcType = bcType > BetterCrateType.TierSeven ? bcType : BetterCrateType.TierSeven;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    dataProvider.EnableRemoveAds();
                    break;  
                    
                // Removing ads is the only thing this id grants.
                case "mergegems_removeads":
                    dataProvider.EnableRemoveAds();
                    gameDataContext.UpdateRemoveAdsButton();
                    break;

                // The starter pack raises the crate tier to at least TierThree, sets the mystery
                // notification flag and raises the event here. Together with the call after the
                // switch, subscribers receive the event twice for this id.
                case "mergegems_starterpack":
                    dataProvider.SetPurchasedStarterpack(true);
                    gameDataContext.UpdateStarterpackButtonActive();
                    dataProvider.EnableRemoveAds();
                    bcType = bcType > BetterCrateType.TierThree ? bcType : BetterCrateType.TierThree;
                    dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = bcType;
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.EnableRemoveAds();
                    dataStore.SetBool("unlockMoreMysteryNotification", true);

                    if (OnBetterCratesPurchaseHandler != null)
                        OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                            .BetterCrateType);
                    dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
                    break;
                    
                // This pack sets the starter pack, city pack and 4x drop flags, then saves through
                // PersistPlayerData rather than the single-data call.
                case "mergegems_speedygems":
                    dataProvider.SetPurchasedStarterpack(true);
                    dataProvider.SetPurchasedCityPack(true);
                    gameDataContext.UpdateStarterpackButtonActive();
                    dataProvider.EnableRemoveAds();
                    dataProvider.SetPurchasedDropIncrease4X(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.PersistPlayerData();
                    break;
                    
                // The explorer pack sets the starter pack, mayor offer and tier-two mystery flags,
                // then saves the same way.
                case "mergegems_explorerpack":
                    dataProvider.SetPurchasedStarterpack(true);
                    dataProvider.SetPurchasedMayorOffer(true);
                    gameDataContext.UpdateStarterpackButtonActive();
                    dataProvider.EnableRemoveAds();
                    dataProvider.SetPurchasedMoreMystery75(true);
                    mergeCityNavController.CheckProgressButtonIndicatorState();
                    dataProvider.PersistPlayerData();
                    break;
            }
            
            if (OnBetterCratesPurchaseHandler != null)
                OnBetterCratesPurchaseHandler(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
                    .BetterCrateType);
            gameDataContext.UpdateRemoveAdsButton();
            TutorialScriptLibrary.OnTutorialComplete("Shop_completed");
        }

        /// <summary>
        /// Closes the shop, refreshes the shop button and clears _ignorePopup. OnItemFetched also
        /// calls it when a normal fetch fails.
        /// </summary>
        private void OnCloseButtonPressed()
        {
            navigationController.CloseView(currShopView.viewId);
            gameDataContext.UpdateShopButton();
            _ignorePopup = false;
        }

        /// <summary>
        /// Completion callback for store fetches started by OnViewAppear and by RestorePurchases.
        /// For a normal fetch it closes the loading panel; on failure it also closes the shop and
        /// shows an error popup. During a restore those UI steps are skipped. On success the store
        /// list is refreshed in both cases, and the flag is cleared last.
        /// </summary>
        private void OnItemFetched(bool success)
        {
            if (!_ignorePopup)
            {
                navigationController.CloseView("loading_panel");
            }
            if (!success)
            {
                if(!_ignorePopup) {
                    OnCloseButtonPressed();
                    gameDataContext.SetInfoPopup("ERROR", "COULD NOT FETCH\nDATA FROM STORE");
                    navigationController.PushView("info_panel");
                }
                // Logged for every failed fetch together with the flag value, even when the popup
                // is skipped.
                Debug.Log("------ Restore Purchase not Fetched " + _ignorePopup);
            }
            else
            {
                gameDataContext.UpdateCurrencyStoreList();
            }
            _ignorePopup = false;
        }

        private void VerifyPurchase(StoreItemData storeItem, string transactionId)
        {
            GGLogger.GetLogWriter("Global").Info("VerifyPurchase");
            // The result comes back through the callback: a true result is only logged, while a
            // false one marks the player as a revenue cheater through TrackerPayload.
            verifier.VerifyPurchase(storeItem, transactionId, delegate(bool obj)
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

        #endregion

        #region Forwarded Methods

        /// <summary>
        /// Each time the shop appears, it tracks the open, pushes the loading panel that
        /// OnItemFetched closes and fetches the store items again, routing any restored ids to
        /// ProcessRestoredItem.
        /// </summary>
        public void OnViewAppear()
        {
            StoreFunnelTracker.Track("storeOpen");
            navigationController.PushView("loading_panel");
            storeProvider.FetchStoreItem(OnItemFetched, ProcessRestoredItem);
            
            var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            // Both notification flags are cleared once the shop is seen; the better-crate purchase
            // cases set the first one again.
            if (dataStore.GetBool("unlockMoreMysteryNotification", false))
            {
                dataStore.SetBool("unlockMoreMysteryNotification", false);
            }
            
            if (dataStore.GetBool("unlockFasterCratesNotification", false))
            {
                dataStore.SetBool("unlockFasterCratesNotification", false);
            }
        }

        public void OnViewDisappear()
        {
            _ignorePopup = false;
        }

        /// <summary>
        /// Raised with the player's stored crate tier after better-crate purchases, inside the
        /// starter pack restore and after every restored id.
        /// </summary>
        public event OnBetterCratesPurchase OnBetterCratesPurchaseHandler;
        #endregion

        public void RestorePurchases()
        {
            // Set before the fetch so that its completion skips closing the loading panel, which
            // this path never pushes, and skips the error popup.
            _ignorePopup = true;
            storeProvider.FetchStoreItem(OnItemFetched, ProcessRestoredItem);
        }
    }
}
