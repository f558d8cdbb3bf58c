/*
 * Drives the winter chest popup and advances the player's winter chest progress. Third-world
 * currency events may move the saved chest state up one step and mark that chest Ready to claim in
 * all three worlds. The new-chest notice is then pushed at once if the third world is active, or
 * else deferred through a flag until a world change lands there. When the view appears, it
 * previews the next chest and fills the progress bar and target texts from the prize config. It
 * also fades the chests already reached. Clicking a chest button only previews that chest's
 * rewards and does not change saved data.
 */
using Game.Scripts.Controllers.GAchievement;
using Game.Scripts.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using UnityEngine;

namespace Game.Scripts.Controllers.UI.Panels
{
    using Utils = BrataRen.CityMerge.Utils;
    /// <summary>
    /// WinterChestPanelController drives the winter chest panel.
    /// It handles the UI and logic of the winter chest progress.
    /// </summary>
    public class WinterChestPanelController : IUIController
    {
        private readonly UINavigationController _navigationController;
        private readonly GameDataContext _gameDataContext;
        private readonly WinterChestPanel _winterChestPanel;
        private readonly BrataRen.CityMerge.Data.DataProvider _dataProvider;
        /// <summary>
        /// Set when a chest unlocks outside the third world; it is cleared once the notice is
        /// pushed after entering the third world.
        /// </summary>
        private bool _openNewWinterChestInfoPanel;
        /// <summary>
        /// The view must be fetched before the Bind calls and Init use it. Currency changes from
        /// every world arrive at OnCurrencyChanged, which filters them itself.
        /// </summary>
        public WinterChestPanelController(UINavigationController navigationController, GameDataContext gameDataContext)
        {
            _navigationController = navigationController;
            _gameDataContext = gameDataContext;
            _winterChestPanel = navigationController.GetRegisteredView<WinterChestPanel>("winter_chest_panel");
            navigationController.RegisterController(this, "winter_chest_panel");
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            _winterChestPanel.BindOnCloseButton(OnPanelClose);
            _winterChestPanel.BindOnBronzeButton(OnBronzeChestClicked);
            _winterChestPanel.BindOnSilverButton(OnSilverChestClicked);
            _winterChestPanel.BindOnGoldButton(OnGoldChestClicked);
            _winterChestPanel.Init();
            _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").CurrencyChangedEvent += OnCurrencyChanged;
            World.WorldChangeEventHandler += OnWorldChangeEventHandler;
        }

        void OnWorldChangeEventHandler(WorldType oldType)
        {
            // Only a change that lands on the third world shows the deferred notice; changes to
            // other worlds keep the flag set.
            if (_openNewWinterChestInfoPanel && World.ActiveWorld == WorldType.Third)
            {
                _openNewWinterChestInfoPanel = false;
                _navigationController.PushView("new_winter_chest_info_panel");
            }
        }

        #region UpdateChests V2

        /// <summary>
        /// UpdateChests is a function that updates the Winter Chests UI.
        /// </summary>
        private void UpdateChests()
        {
            // Fills the three target texts and the progress bar from the prize config and the
            // saved third-world total, then refreshes the buttons and the big image for the saved
            // state.
            var winterPrizeCfg = _dataProvider.GetSingleData<WinterPrizeDataList>("Data/Buildings/winterPrizeData");
            var chests = winterPrizeCfg.WinterPrizeData;

            //chest data from PlayerData
            var data = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            var winterChestData = data.WinterChestData;
            var currency = data.TotalThirdWorldCurrency;
            // After the loop this holds the last chest's Limit; if the list is empty it stays -1
            // and the bar is left untouched.
            double limit = -1;
            for (var i = 0; i < chests.Count; i++)
            {
                var chest = chests[i];
                limit = chest.Limit;
                var uiLimit = Utils.FormatSigDigits(chest.Limit, 3);

                var targetNew = string.Empty;

                // The config order maps to tiers: entry 0 is bronze, 1 is silver and 2 is gold.
                switch (i)
                {
                    case 0:
                        targetNew = "ui.popup.winter_chest.bronze_target";
                        break;
                    case 1:
                        targetNew = "ui.popup.winter_chest.silver_target";
                        break;
                    case 2:
                        targetNew = "ui.popup.winter_chest.gold_target";
                        break;
                }

                // The limit is shortened to 3 significant digits by Utils.FormatSigDigits and
                // upper-cased for display.
                _gameDataContext.SetValue(targetNew, uiLimit.ToUpper(), WorldType.First);
            }

            if (limit > 0)
            {
                switch (winterChestData.State)
                {
                    // The bar is split into segments: bronze covers 0–0.370, silver 0.370–0.675
                    // and gold 0.675–1.0. Example for None: currency 50 and bronze Range 100 give
                    // 0.5 × 0.370 = 0.185.
                    case WinterChestState.None:
                    {
                        var currentChest = chests[0];
                        _winterChestPanel.BarImage.fillAmount = (float)(currency / currentChest.Range) * 0.370f;
                        break;
                    }
                    // Progress toward silver counts from the bronze limit. Example: currency 150,
                    // bronze Limit 100 and silver Range 200 give 0.25 × 0.305 + 0.370 ≈ 0.446.
                    case WinterChestState.Bronze:
                    {
                        var currentChest = chests[1];
                        currency -= chests[0].Limit;
                        _winterChestPanel.BarImage.fillAmount = (float)(currency / currentChest.Range) * 0.305f + 0.370f;
                        break;
                    }
                    case WinterChestState.Silver:
                    {
                        var currentChest = chests[2];
                        currency -= chests[1].Limit;
                        _winterChestPanel.BarImage.fillAmount = (float)(currency / currentChest.Range) * 0.325f + 0.675f;
                        break;
                    }
                    // Every chest is reached, so the bar is full no matter what the currency is.
                    case WinterChestState.Gold:
                    {
                        _winterChestPanel.BarImage.fillAmount = 1;
                        break;
                    }
                }
            }

            //Update all buttons and images background
            _winterChestPanel.UpdateButtons(winterChestData.State);
            // Called after UpdateButtons. In OnViewAppear it runs after SwitchBottomRibbonUi, so
            // its big image value and Gold's "None" texts replace the preview's values.
            _winterChestPanel.UpdateBigChestImage(winterChestData.State, _gameDataContext);
        }

        //This function is called when the currency changes.
        private void OnCurrencyChanged(WorldType worldType, double currency)
        {
            //Winter Chests are only available in W3
            if (worldType == WorldType.Third)
            {
                var winterPrizeCfg = _dataProvider.GetSingleData<WinterPrizeDataList>("Data/Buildings/winterPrizeData");
                var chests = winterPrizeCfg.WinterPrizeData;
                var currentChestState = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").WinterChestData.State;
                // The chest after the saved state; the prize list is indexed by a state's integer
                // value, the same way SwitchBottomRibbonUi indexes it.
                var nextChestState = (WinterChestState)((int)currentChestState + 1);

                //If the player has already collected all chests, we don't need to do anything.
                if (currentChestState != WinterChestState.Gold)
                {
                    // The reported currency is compared only with the next chest's Limit, so each
                    // call advances at most one step even when the value passes several limits.
                    var nextChest = chests[(int)nextChestState];
                    if (currency >= nextChest.Limit)
                    {
                        var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
                        // The state is checked against Gold again before the increment, so it can
                        // never be pushed past Gold.
                        if (playerData.WinterChestData.State != WinterChestState.Gold)
                        {
                            //WE ARE IN MAIN LOGIC, Set the new chest state once it reaches the goal.
                            playerData.WinterChestData.State += 1;

                            // Check if the player is in third world;
                            // -> push the winter chest new panel notification.
                            // if not, we will wait until the player goes to the third world, then Update UI.
                            if (World.ActiveWorld == WorldType.Third)
                            {
                                _navigationController.PushView("new_winter_chest_info_panel");
                            }
                            else
                            {
                                // wait for update panel when player go to “world 3”.
                                _openNewWinterChestInfoPanel = true;
                            }

                            Debug.Log("----)))  " + playerData.WinterChestData.State);
                            
                            //Always every chest is ready only when the new chest is unlocked.
                            playerData.WinterChestData.SetClaim(playerData.WinterChestData.State, WorldType.First,
                                ClaimState.Ready);
                            playerData.WinterChestData.SetClaim(playerData.WinterChestData.State, WorldType.Second,
                                ClaimState.Ready);
                            playerData.WinterChestData.SetClaim(playerData.WinterChestData.State, WorldType.Third,
                                ClaimState.Ready);

                            if (playerData.WinterChestData.State == WinterChestState.Bronze)
                            {
                                //Enable bronze chest bonus the first time only when the bronze chest is unlocked.
                                //However, there is no need to disable the bonus because it is only done one time.
                                _gameDataContext.SetWinterChestBonusSwitchState("bronzeChestBonus");
                            }

                            // Saved after the state, claim and bonus changes, so all of them are
                            // persisted together.
                            _dataProvider.PersistPlayerData();
                        }

                        // Runs whenever the next limit is reached and the state is now Gold,
                        // including the step that just reached it, and hides the bottom winter
                        // chest button.
                        if (playerData.WinterChestData.State == WinterChestState.Gold)
                        {
                            //Disable the bottom ribbon UI button when the player has collected all chests.
                            _gameDataContext.SetValue("ui.bottom.button.winter_chest.active", false, WorldType.First);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the popup texts and badge for a previewed chest without changing saved progress;
        /// None does nothing here.
        /// </summary>
        private void SwitchBottomRibbonUi(WinterChestState state)
        {
            if (state == WinterChestState.Bronze || state == WinterChestState.Silver || state == WinterChestState.Gold)
            {
                var winterPrizeCfg = _dataProvider.GetSingleData<WinterPrizeDataList>("Data/Buildings/winterPrizeData");
                var chests = winterPrizeCfg.WinterPrizeData;
                var currentChest = chests[(int)state];
                var sec = currentChest.CoinPrizeSec;
                // Rewards scale with current income. Example: 12 raw coins per second in the first
                // world and a CoinPrizeSec of 60 give 720 coins.
                var coins = AchievementManager.Instance.GetRawCurrencyPerSecond(WorldType.First) * sec;
                sec = currentChest.BucksPrizeSec;
                var bucks = AchievementManager.Instance.GetRawCurrencyPerSecond(WorldType.Second) * sec;

                // The badge text joins "Winterland " with the enum name, for example "Winterland
                // Silver".
                _gameDataContext.SetValue("ui.popup.winter_chest.badge_text", "Winterland " + state, WorldType.First);

                var uiFormattedCurrency = Utils.FormatSigDigits(coins, 3);
                
                _gameDataContext.SetValue("ui.popup.winter_chest.coin_text", uiFormattedCurrency.ToUpper(), WorldType.First);

                uiFormattedCurrency =  Utils.FormatSigDigits(bucks, 3);
                _gameDataContext.SetValue("ui.popup.winter_chest.bucks_text", uiFormattedCurrency.ToUpper(), WorldType.First);

                _gameDataContext.SetValue("ui.popup.winter_chest.bottom_ribbon.chest", state.ToString(), WorldType.First);

                //Set the correct badge image based on the current chest state.
                _winterChestPanel.BronzeBadgeImage.gameObject.SetActive(state == WinterChestState.Bronze);
                _winterChestPanel.SilverBadgeImage.gameObject.SetActive(state == WinterChestState.Silver);
                _winterChestPanel.GoldBadgeImage.gameObject.SetActive(state == WinterChestState.Gold);

                //Update the big chest image based on the selected chest (Preview Mode)
                _gameDataContext.SetValue("ui.popup.winter_chest.big_img", state, WorldType.First);
            }
        }
        
        /// <summary>
        /// Each chest button moves the highlight first and then fills that chest's preview texts.
        /// </summary>
        private void OnSilverChestClicked()
        {
            _winterChestPanel.OnSilverChestClicked();
            SwitchBottomRibbonUi(WinterChestState.Silver);
        }

        private void OnGoldChestClicked()
        {
            _winterChestPanel.OnGoldChestClicked();
            SwitchBottomRibbonUi(WinterChestState.Gold);
        }

        private void OnBronzeChestClicked()
        {
            _winterChestPanel.OnBronzeChestClicked();
            SwitchBottomRibbonUi(WinterChestState.Bronze);
        }

        #endregion UpdateChests
        
        private void OnPanelClose()
        {
            // Closes the view by the id the view itself carries.
            _navigationController.CloseView(_winterChestPanel.viewId);
        }

        /// <summary>
        /// Previews the chest after the saved one; Gold has no next chest, so Gold stays selected.
        /// </summary>
        public void OnViewAppear()
        {
            // UpdateChests V2
            var winterChestStateCurrent = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").WinterChestData.State;
            var winterChestStateToShow = (WinterChestState)(winterChestStateCurrent == WinterChestState.Gold ? (int)winterChestStateCurrent : (int)winterChestStateCurrent + 1);

            switch (winterChestStateToShow)
            {
                case WinterChestState.Bronze:
                    _winterChestPanel.OnBronzeChestClicked();
                    break;
                case WinterChestState.Silver:
                    _winterChestPanel.OnSilverChestClicked();
                    break;
                case WinterChestState.Gold:
                    _winterChestPanel.OnGoldChestClicked();
                    break;
            }
            
            // Fills the preview texts before UpdateChests, which then overwrites the big image
            // key.
            SwitchBottomRibbonUi(winterChestStateToShow);

            //Update the Chests UI
            UpdateChests();
            
            //Update Chest images color preview on the left side bottom
            UpdateChestImagesColor(_dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").WinterChestData.State);
        }

        /// <summary>
        /// UpdateChestImagesColor is a function that updates the Winter Chests imavges color by the winter chest state in the preview mode.
        /// </summary>
        private void UpdateChestImagesColor(WinterChestState winterChestState)
        {
            // Chests already reached get alpha 100 of 255, so they look faded; chests still ahead
            // stay fully opaque.
            var opacity = new Color32(255, 255, 255, 100);
            var opaque = new Color32(255, 255, 255, 255);
            // Example: Silver fades bronze and silver and leaves gold opaque; None, under the
            // default branch, leaves all three opaque.
            switch (winterChestState)
            {
                case WinterChestState.Bronze:
                    _winterChestPanel.BronzeChestImage.color = opacity;
                    _winterChestPanel.SilverChestImage.color = opaque;
                    _winterChestPanel.GoldChestImage.color = opaque;
                    break;
                case WinterChestState.Silver:
                    _winterChestPanel.BronzeChestImage.color = opacity;
                    _winterChestPanel.SilverChestImage.color = opacity;
                    _winterChestPanel.GoldChestImage.color = opaque;
                    break;
                case WinterChestState.Gold:
                    _winterChestPanel.BronzeChestImage.color = opacity;
                    _winterChestPanel.SilverChestImage.color = opacity;
                    _winterChestPanel.GoldChestImage.color = opacity;
                    break;
                default:
                    _winterChestPanel.BronzeChestImage.color = opaque;
                    _winterChestPanel.SilverChestImage.color = opaque;
                    _winterChestPanel.GoldChestImage.color = opaque;
                    break;
            }

            if (winterChestState == WinterChestState.None)
            {
                _winterChestPanel.BronzeChestImage.color = new Color(255, 255, 255, 100);
            }
        }

        public void OnViewDisappear()
        {
        }
    }
}
