/*
 * Runs the starter pack offer panel and the in-app purchases behind it. Opening the view removes
 * packs already bought, picks a title from the pack state and loop count, starts a store fetch
 * behind a loading panel and sends first-show events once. The buy button picks a product id,
 * shows the loading panel and passes three callbacks to the store provider. The item callback
 * closes this panel. The completion callback grants the rewards for the matching product and then
 * asks the server to verify. The failure callback shows an error popup.
 */
namespace Game.Scripts.Controllers.UI.Panels
{
    using System;
    using System.Linq;
    using Game.Scripts.Data;
    using BrataRen.CityMerge;
    using BrataRen.CityMerge.Audio;
    using BrataRen.CityMerge.Data;
    using BrataRen.CityMerge.Trackers;
    using BrataRen.CityMerge.UI;
    using BrataRen.CityMerge.WorldArea;
    using BrataRen.DungeonRaiders.Shopping;
    using BrataRen.Framework.Logger;
    using BrataRen.Framework.Services;
    using BrataRen.Framework.Services.Database;
    using BrataRen.Framework.Services.Store;
    using BrataRen.Framework.UI;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Controller for the starter pack panel
    /// </summary>
    public class StarterPackPanelController : IUIController
    {
        private readonly UINavigationController _navigationController;
        private readonly GameDataContext _gameDataContext;
        private readonly StarterPackPanelView _starterPackPanelView;
        private readonly DataProvider _dataProvider;
        private readonly StarterPackController _starterPackController;
        private StoreProvider storeProvider;
        private PurchaseVerifier verifier;

        /// <summary>
        /// Item id of starter pack. Tune this to match correct storefront item name
        /// </summary>
        private string itemId;

        /// <summary>
        /// OnViewAppear uses index 0 on the first pass and IterateLoopCount + 1 afterwards. So loop
        /// counters 0, 1 and 2 give the titles at indexes 1, 2 and 3, matching the products at the
        /// same counter in _itemIds. OnPurchaseComplete uses index 1 for speedy gems, 2 for
        /// explorer and 3 for a looped starter pack.
        /// </summary>
        private readonly string[] _lastChanceLoopTitles = { "LAST CHANCE\nPACK", "Speedy Gems Pack", "Explorer Pack", "Bigger Better Pack" };
        /// <summary>
        /// Product ids for the last-chance loop, indexed directly by IterateLoopCount: 0 is speedy
        /// gems, 1 is explorer and 2 is the starter pack.
        /// </summary>
        private readonly string[] _itemIds = { "mergegems_speedygems", "mergegems_explorerpack", "mergegems_starterpack" };
        /// <summary>
        /// Initializes a new instance of the <see cref="StarterPackPanelController"/> class.
        /// </summary>
        /// <param name="navigationController">Navigation controller.</param>
        /// <param name="gameDataContext">Game data context.</param>
        public StarterPackPanelController(UINavigationController navigationController, GameDataContext gameDataContext, StarterPackController starterPackController)
        {
            // Both providers come from the service locator, so StoreProvider and DataProvider must
            // be registered before this controller is built.
            storeProvider = BrataRen.Framework.Services.ServiceLocator.Instance.GetService<StoreProvider>();
            verifier = new PurchaseVerifier();
            this.itemId = "mergegems_starterpack";
            this._navigationController = navigationController;
            this._gameDataContext = gameDataContext;
            this._dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            this._starterPackController = starterPackController;
            this._starterPackPanelView = navigationController.GetRegisteredView<StarterPackPanelView>("starter_pack_panel");
            navigationController.RegisterController(this, "starter_pack_panel");
            this._starterPackPanelView.BindOnCancelButton(this.OnPanelCancel);
            this._starterPackPanelView.BindOnBuyButton(this.OnShopItemClicked);
            this._starterPackPanelView.Init();
        }

        /// <summary>
        /// Raised from OnPurchaseComplete only when a starter pack purchase lifts the crate tier to
        /// TierThree.
        /// </summary>
        public event OnBetterCratesPurchase OnBetterCratesPurchaseHandler;

        /// <summary>
        /// Handles the panel cancel
        /// </summary>
        private void OnPanelCancel()
        {
            this._navigationController.CloseView(this._starterPackPanelView.viewId);
        }

        /// <summary>
        /// Handles the shop item clicked
        /// </summary>
        private void OnShopItemClicked()
        {
            string productId = this.itemId;
            var data = this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // During the last-chance loop the product follows the shared loop counter instead of
            // the fixed starter pack id. That counter must stay between 0 and 2 to index _itemIds.
            if (data.StarterPackData.State >= StarterPackState.LastChanceCooldown && data.StarterPackData.LoopCount >= 0)
            {
                productId = this._itemIds[this._gameDataContext.IterateLoopCount];
            }

            GGLogger.GetLogWriter("Global").Info(String.Format("Attempting to purchase the item with id: {0}", productId));
            OffersGameTracker.SendEvent("button_click");
            StoreFunnelTracker.item = productId;
            StoreFunnelTracker.Track("itemClicked");
            // The loading panel stays up until the completion or failure callback closes it.
            this._navigationController.PushView("loading_panel",false);

            // The callbacks are passed in this order: item completion, failure, then the
            // purchase-complete handler, which receives the transaction id.
            storeProvider.PurchaseStoreItemWithID(productId,
                this.OnItemCompletePurchase,
                this.OnItemPurchaseFailure,
                this.OnPurchaseComplete);
        }


        /// <summary>
        /// confirm callback
        /// </summary>
        private bool ConfirmCallback(StoreItemData storeItem)
        {
            return true;
        }

        /// <summary>
        /// Fired when purchase completed by OS, after restored and fetched
        /// </summary>
        /// <param name="product"></param>
        /// <param name="transactionId"></param>
        private void OnPurchaseComplete(StoreItemData product, string transactionId)
        {
            StoreFunnelTracker.Track("success");
            this._navigationController.CloseView("loading_panel");
            // The cast requires the navigation controller given to the constructor to be a
            // MergeCityNavigationController; any other type throws InvalidCastException here.
            var mergeCityNavigationController = (MergeCityNavigationController)this._navigationController;
            var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
            var playerData = this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // A product id not listed here grants no rewards, but the button update and
            // verification below still run.
            switch (product.id)
            {
                case "mergegems_starterpack":
                    var starterPackTitle = "STARTER\nPACK";
                    if (playerData.StarterPackData.State >= StarterPackState.LastChanceCooldown)
                    {
                        // On the first pass (LoopCount 0) the "LAST CHANCE" title is used; any
                        // later loop uses the last title.
                        var index = playerData.StarterPackData.LoopCount == 0 ? 0 : 3;
                        starterPackTitle = this._lastChanceLoopTitles[index];
                    }
                    
                    this._gameDataContext.SetInfoPopup("SUCCESS", starterPackTitle, "off");
                    OffersGameTracker.SendEvent("purchase_completed");
                    this._navigationController.PushView("info_panel");
                    // GiveCurrency runs before EnableRemoveAds, so the larger 7200 multiplier
                    // applies only when ads were already removed before this purchase.
                    this.GiveCurrency(playerData);
                    this._dataProvider.SetPurchasedStarterpack(true);
                    this._gameDataContext.UpdateStarterpackButtonActive();
                    this._dataProvider.EnableRemoveAds();
                    // The tier is raised only when it is below TierThree. A player already at
                    // TierThree or above keeps their tier, and no event fires.
                    if (this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType < BetterCrateType.TierThree)
                    {
                        this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType = BetterCrateType.TierThree;
                        if (this.OnBetterCratesPurchaseHandler != null)
                        {
                            this.OnBetterCratesPurchaseHandler(this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType);
                        }
                    }
                    
                    mergeCityNavigationController.CheckProgressButtonIndicatorState();
                    this._dataProvider.EnableRemoveAds();
                    dataStore.SetBool("unlockMoreMysteryNotification", true);
                    this._gameDataContext.RemovePack(PackState.Starter);
                    break;
                case "mergegems_speedygems":
                    var cityPackTitle = "STARTER\nPACK";
                    if (playerData.StarterPackData.State >= StarterPackState.LastChanceCooldown)
                    {
                        cityPackTitle = this._lastChanceLoopTitles[1];
                    }

                    this._gameDataContext.SetInfoPopup("SUCCESS", cityPackTitle, "off");
                    OffersGameTracker.SendEvent("purchase_completed");
                    this._navigationController.PushView("info_panel");
                    this.GiveCurrency(playerData);
                    this._dataProvider.SetPurchasedCityPack(true);
                    this._gameDataContext.UpdateStarterpackButtonActive();
                    this._dataProvider.EnableRemoveAds();
                    this._dataProvider.SetPurchasedDropIncrease4X(true);
                    mergeCityNavigationController.CheckProgressButtonIndicatorState();
                    this._dataProvider.PersistPlayerData();
                    this._gameDataContext.RemovePack(PackState.City);
                    break;

                case "mergegems_explorerpack":
                    var mayorOfferTitle = "STARTER\nPACK";
                    if (playerData.StarterPackData.State >= StarterPackState.LastChanceCooldown)
                    {
                        mayorOfferTitle = this._lastChanceLoopTitles[2];
                    }

                    this._gameDataContext.SetInfoPopup("SUCCESS", mayorOfferTitle, "off");
                    OffersGameTracker.SendEvent("purchase_completed");
                    this._navigationController.PushView("info_panel");
                    this.GiveCurrency(playerData);
                    this._dataProvider.SetPurchasedMayorOffer(true);
                    this._gameDataContext.UpdateStarterpackButtonActive();
                    this._dataProvider.EnableRemoveAds();
                    this._dataProvider.SetPurchasedMoreMystery75(true);
                    mergeCityNavigationController.CheckProgressButtonIndicatorState();
                    this._dataProvider.PersistPlayerData();
                    this._gameDataContext.RemovePack(PackState.Mayor);
                    break;
            }

            this.UpdateButton();
            // Rewards are granted before verification; the verifier's result is only logged or
            // used to flag the player.
            this.VerifyPurchase(product, transactionId);
        }

        private void UpdateButton()
        {
            this._gameDataContext.SetValue("ui.starterpack.button.active", false);
        }

        private void GiveCurrency(PlayerData playerData)
        {
            // Multiplies the per-second gold rate by 7200 (two hours of production) when ads are
            // removed, otherwise by 5400 (ninety minutes). At 10 gold per second that adds 72000
            // or 54000.
            var premiumMinutes = this._dataProvider.IsRemoveAds() ? 7200f : 5400f;
            this._dataProvider.AddSoftCurrency(this._gameDataContext.GetCurrentGoldPerSecond(WorldType.First) * premiumMinutes, WorldType.First);
            // The first world is always paid; the second and third are paid only once the player
            // has experience there.
            if (playerData.GetExperience(WorldType.Second) > 0)
            {
                this._dataProvider.AddSoftCurrency(this._gameDataContext.GetCurrentGoldPerSecond(WorldType.Second) * premiumMinutes, WorldType.Second);
            }

            if (playerData.GetExperience(WorldType.Third) > 0)
            {
                this._dataProvider.AddSoftCurrency(this._gameDataContext.GetCurrentGoldPerSecond(WorldType.Third) * premiumMinutes, WorldType.Third);
            }
        }


        /// <summary>
        /// Fired when item could not purchased
        /// </summary>
        private void OnItemPurchaseFailure(StoreError storeError)
        {
            StoreFunnelTracker.Track("fail");
            OffersGameTracker.SendEvent("purchase_failed");
            // The loading panel is closed before the failure popup is pushed, so the popup is not
            // shown beneath it.
            this._navigationController.CloseView("loading_panel");
            this._gameDataContext.SetInfoPopup("Purchase Failed!", "Sorry, purchase failed.", "off");
            this._navigationController.PushView("info_panel");
        }

        /// <summary>
        /// Fired when item successfully purchased
        /// store provider consumes store item after checking verficitation, but before firing this
        /// so there is no need for persisting data again
        /// </summary>
        private bool OnItemCompletePurchase(StoreItemData product)
        {
            // Only the fixed starter pack id gets the popup and the save here; this panel is
            // closed for every product.
            if (product.id == this.itemId)
            {
                this._gameDataContext.SetInfoPopup("SUCCESS", "PURCHASED STARTER PACK", "off");
                this._navigationController.PushView("info_panel");

                this._dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
            }

            this._navigationController.CloseView(this._starterPackPanelView.viewId);
            return true;
        }

        /// <summary>
        /// Fired when store items successfully fetched and initialized
        /// </summary>
        private void OnItemFetched(bool success)
        {
            this._navigationController.CloseView("loading_panel");
            // When the fetch fails, the panel closes, an error popup is shown and nothing more
            // happens.
            if (!success)
            {
                this.OnPanelCancel();
                this._gameDataContext.SetInfoPopup("ERROR", "COULD NOT FETCH\nDATA FROM STORE", "off");
                this._navigationController.PushView("info_panel");
                return;
            }

            Debug.Log("@@@ Restored items!");
            // Only the fixed starter pack's price is shown, even when the loop picks another
            // product at purchase time. The label is left as it was if the store returns no item.
            var starterPackItem = storeProvider.GetStoreItemWithID(itemId);
            if (starterPackItem != null)
            {
                this._starterPackPanelView.priceText.text = starterPackItem.priceText;
            }
        }

        private void ProcessRestoredItem(string restoredId)
        {
            Debug.Log("Resting items with id: " + restoredId);
            // Restored items other than the fixed starter pack id are only logged.
            if (restoredId == this.itemId)
            {
                Debug.Log("Processing restored item with id: " + this.itemId);

                this._dataProvider.PersistSingleData<PlayerData>("Data/defaultPlayerData");
            }
        }

        /// <summary>
        /// Verifies purchase with server
        /// </summary>
        private void VerifyPurchase(StoreItemData storeItem, string transactionId)
        {
            GGLogger.GetLogWriter("Global").Info("VerifyPurchase");

            // The callback receives the verification result; a false result flags the player
            // through TrackerPayload.
            verifier.VerifyPurchase(storeItem, transactionId, (obj) => {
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

        /// <summary>
        /// Fetches the store item and updates the popup
        /// </summary>
        public void OnViewAppear()
        {
            this.UpdatePacks();
            // If no packs are left after UpdatePacks, nothing is fetched or shown.
            if (this._gameDataContext.AvailablePacks.Any())
            {
                var starterPackData = this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").StarterPackData;
                var state = starterPackData.State;
                // The cooldown state is treated as LastChance for the title and for the first-show
                // tracking below.
                if (state == StarterPackState.LastChanceCooldown)
                {
                    state = StarterPackState.LastChance;
                }

                var text = state == StarterPackState.LastChance ? "LAST CHANCE PACK" : "STARTER PACK";
                var data = this._dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
                if (starterPackData.State >= StarterPackState.LastChanceCooldown)
                {
                    // For example, LoopCount 0 gives "LAST CHANCE\nPACK", while LoopCount 2 with
                    // loop counter 1 gives "Explorer Pack".
                    text = data.StarterPackData.LoopCount <= 0 ? this._lastChanceLoopTitles[0] : this._lastChanceLoopTitles[this._gameDataContext.IterateLoopCount + 1];
                }

                // The loading panel is pushed right after the fetch starts and is closed in
                // OnItemFetched.
                storeProvider.FetchStoreItem(this.OnItemFetched,this.ProcessRestoredItem);
                this._navigationController.PushView("loading_panel", false);
                var dataStore = ServiceLocator.Instance.GetService<IDataStore>();
                // Each flag lets its first_pop_up event fire once per data store: once for the
                // first-time state and once for last chance.
                if (!dataStore.GetBool("firstStarterPackShow") && state == StarterPackState.FirstTime)
                {
                    OffersGameTracker.SendEvent("first_pop_up");
                    dataStore.SetBool("firstStarterPackShow", true);
                }

                if (!dataStore.GetBool("firstLastChancePackShow") && state == StarterPackState.LastChance)
                {
                    OffersGameTracker.SendEvent("first_pop_up");
                    dataStore.SetBool("firstLastChancePackShow", true);
                }

                var removeAds = this._dataProvider.IsRemoveAds();
                string loopText = null;
                // Loop text is set only after the first loop and only for counter values 0 and 1;
                // any other value leaves it null.
                if (data.StarterPackData.LoopCount > 0)
                {
                    switch (this._gameDataContext.IterateLoopCount)
                    {
                        case 0:
                            loopText = removeAds ? "faster_remove" : "faster";
                            break;
                        case 1:
                            loopText = removeAds ? "more_mystery_remove" : "more_mystery";
                            break;
                    }
                }

                this._gameDataContext.UpdateStarterpackPopup(text, loopText);
            }
        }

        /// <summary>
        /// Shows appropriate packs in shop
        /// </summary>
        private void UpdatePacks()
        {
            // Each purchase flag is checked on its own, so several packs can be removed in one
            // call.
            if (this._dataProvider.HasPurchasedCityPack())
            {
                this._gameDataContext.RemovePack(PackState.City);
            }

            if (this._dataProvider.HasPurchasedMayorOffer())
            {
                this._gameDataContext.RemovePack(PackState.Mayor);
            }

            if (this._dataProvider.HasPurchasedStarterpack())
            {
                this._gameDataContext.RemovePack(PackState.Starter);
            }
        }

        /// <summary>
        /// Raises the view disappear event.
        /// </summary>
        public void OnViewDisappear()
        {
        }
    }

    /// <summary>
    /// Subscribers receive the crate tier after the upgrade.
    /// </summary>
    public delegate void OnBetterCratesPurchase(BetterCrateType newState);
    /// <summary>
    /// The UI View for the starter pack panel.
    /// </summary>
    public class StarterPackPanelView : UIView
    {
        /// <summary>
        /// Close rect
        /// </summary>
        public Button CancelButton;

        /// <summary>
        /// Buy button
        /// </summary>
        public Button buyButton;

        /// <summary>
        /// Price text
        /// </summary>
        public Text priceText;

        /// <summary>
        /// Init this view instance
        /// </summary>
        public void Init()
        { }

        /// <summary>
        /// Binds a callback to our cancel button.
        /// </summary>
        /// <param name="callback">The callback to bind.</param>
        public void BindOnCancelButton(UnityAction callback)
        {
            // The click effect plays when this binding is made, during controller construction,
            // not on each press.
            AudioController.Inst.PlayEffect("buttonClicked");
            this.CancelButton.onClick.AddListener(callback);
        }

        public void BindOnBuyButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked");
            this.buyButton.onClick.AddListener(callback);
        }

    }
}
