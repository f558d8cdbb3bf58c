/*
 * Runs the main-screen HUD of the city merge game. It wires the HUD buttons to panel pushes on the
 * base navigation controller, switches among the three worlds (WorldType First, Second and Third),
 * and grants the town-switch and winter-chest bonuses. Start has to run before anything else: it
 * resolves the data context, DataProvider and IDataStore, caches the PlayerData that the
 * world-switch methods index, and registers itself as DataProvider.NavigationController. A world
 * switch sets World.ActiveWorld, slides the world buttons with LeanTween, swaps the background,
 * shows a transitions panel for one second, and may show an interstitial gated by a cooldown
 * measured from lastAdShowTime. One-time flags are stored in IDataStore under string keys, and a
 * tap on empty screen, reported through InputManager mouse actions, closes the current view.
 */
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.UI;
using Game.Scripts.Controllers;
using Game.Scripts.Controllers.UI.Panels;
using Game.Scripts.Controllers.GAchievement;
using Game.Scripts.Data;
using Game.Scripts.Utils;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Database;

namespace BrataRen.CityMerge.UI
{
    /// <summary>
    /// Implements IActionReceiver so InputManager can forward the LeftMouseDown and LeftMouseUp
    /// actions that Start binds; those two actions drive tap-to-close.
    /// </summary>
    public class MergeCityNavigationController : Framework.UI.UINavigationController, IActionReceiver
    {
        public Button shopButton;
        public Button removeAdsButton;
        public Button settingsButton;
        public Button dropIncreaseButton;
        public Button sunsetCrateTimerRewardedButton;
        public Button winterlandDoubleGoldProduction;
        public Button achievementsButton;
        public Button winterChestButton;
        public Button townSwitchBonusButton;
        public Button winterChestBonusButton;

        /// <summary>
        /// Only one of this pair stays visible: CheckProgressButtonIndicatorState hides the plain
        /// drop-increase indicator whenever the 4X purchase exists.
        /// </summary>
        public GameObject dropIncreaseIndicator;
        public GameObject dropIncreaseIndicator4X;
        /// <summary>
        /// Same pairing as the drop indicators: the 75 variant, when purchased, hides the plain
        /// mystery indicator.
        /// </summary>
        public GameObject mysteryBoxIndicator;
        public GameObject mysteryBoxIndicator75;
        /// <summary>
        /// These three images get their sprites from the BetterCrateType tier in
        /// CheckProgressButtonIndicatorState; from tier two upward all three share one texture.
        /// </summary>
        public Image betterCratesImage;
        public Image betterSunsetCratesImage;
        public Image betterWinterCratesImage;

        // Button animations
        public Button changeMainWorldButton;
        public Button changeSunsetWorldButton;
        public Button changeWinterWorldButton;

        public Button prestigeButton;
        public Button StarterPackButton;
        public Button PrestigeBadgeButton;
        public Camera cam;
        public GameObject backgroundMain;
        public GameObject backgroundSunset;
        public GameObject BackgroundWinter;
        public RectTransform LogoRectTransform;
        public RectTransform StarterPackContainer;
        /// <summary>
        /// Lets the first shop opening skip the ad cooldown check. The shop handler clears it on
        /// that first pass, whether or not an ad was actually shown.
        /// </summary>
        private bool firstOpen = true;
        /// <summary>
        /// Lets a world-change interstitial skip the cooldown once. It is cleared only on a pass
        /// where the stored FirstChangedWorld flag was already true.
        /// </summary>
        private bool firstWorldChange = true;
        /// <summary>
        /// Set on LeftMouseDown and cleared on every LeftMouseUp, so a tap counts only when both
        /// the press and the release reached this receiver.
        /// </summary>
        private bool leftMouseDown = false;
        public GameDataContext gameDataContext;
        public DataProvider dataProvider;
        public IDataStore database;
        /// <summary>
        /// Filled in Start and RestartCoolDown. The cooldown comparisons in this class call
        /// dataProvider.GetCoolDownTime() at the moment of each check.
        /// </summary>
        private float coolDownTime = 0f;
        /// <summary>
        /// Time.time of the last interstitial shown, or of the last ad-free bonus grant for
        /// remove-ads players. The shop and world-change paths share it, so an ad in one delays the
        /// other. Example: with a cooldown of 120 and the last ad at 300, the next ad is allowed
        /// once Time.time reaches 420.
        /// </summary>
        private float lastAdShowTime = 0f;
        public Button doubleGoldButton;

        public ConnectionController ConnectionController { get; set; }

        protected override void Start()
        {
            // A match value of 1 makes the CanvasScaler scale the UI by screen height alone.
            base.gameObject.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
            shopButton.onClick.AddListener(OnShopButtonPressed);
            settingsButton.onClick.AddListener(OnSettingsButtonPressed);
            dropIncreaseButton.onClick.AddListener(OnDropIncreaseButtonPressed);

            doubleGoldButton.onClick.AddListener(OnDoubleGoldButtonPressed);

            changeMainWorldButton.onClick.AddListener(OnChangeMainWorldButtonPressed);
            changeSunsetWorldButton.onClick.AddListener(OnChangeSunsetWorldButtonPressed);
            changeWinterWorldButton.onClick.AddListener(OnChangeWinterWorldButtonPressed);
            sunsetCrateTimerRewardedButton.onClick.AddListener(OnSunsetCrateTimerRewardedButtonPressed);
            // The winterland double-gold button opens the same panel as doubleGoldButton.
            winterlandDoubleGoldProduction.onClick.AddListener(OnDoubleGoldButtonPressed);

            StarterPackButton.onClick.AddListener(OnStarterPackButtonPressed);
            achievementsButton.onClick.AddListener(OnAchievementsButtonPressed);
            winterChestButton.onClick.AddListener(OnWinterChestButtonPressed);
            removeAdsButton.onClick.AddListener(OnClickRemoveAdsButton);

            townSwitchBonusButton.onClick.AddListener(OnClickTownSwitchBonusButton);
            winterChestBonusButton.onClick.AddListener(OnClickWinterChestBonusButton);

            prestigeButton.onClick.AddListener(OnClickPrestigeButton);
            PrestigeBadgeButton.onClick.AddListener(OnClickPrestigeBadgeButton);
            // Both mouse actions are bound to this receiver; OnActionTrigger pairs them into a
            // tap.
            InputManager.Inst.BindReceiver("LeftMouseDown", this);
            InputManager.Inst.BindReceiver("LeftMouseUp", this);

            // Explicit cast: if the "gamedata" context entry is some other type, this throws
            // InvalidCastException.
            gameDataContext = (GameDataContext)Framework.DataBinding.Core.ContextManager.Inst["gamedata"];

            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            database = ServiceLocator.Instance.GetService<IDataStore>();
            // Registers this controller with DataProvider so the provider can reach the HUD.
            dataProvider.NavigationController = this;

            // Must follow the service lookups, because the indicator refresh reads purchases and
            // config through dataProvider.
            CheckProgressButtonIndicatorState();
            coolDownTime = dataProvider.GetCoolDownTime();

            // The chest bonus button starts hidden; ShowWinterChestBonusButtons, called from
            // OnWorldChanged, decides later whether it shows.
            gameDataContext.SetWinterChestBonusButton(false);

            // ButtonAnimation with true slides a button in to x = -60, and false parks it at the
            // given x. Start always parks the main-world button and shows the other two, whatever
            // World.ActiveWorld is at this point.
            ButtonAnimation(changeMainWorldButton, false, 19f);
            ButtonAnimation(changeSunsetWorldButton, true, 19f);
            ButtonAnimation(changeWinterWorldButton, true, 19f);
            // The town-switch button is parked at 150, further out than the world buttons' 19.
            ButtonAnimation(townSwitchBonusButton, false, 150f);

            // Cached PlayerData. Every world-switch path indexes NewWorldData by
            // (int)World.ActiveWorld, so that list must be ordered like WorldType.
            _playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");

            // The state string set here is "greenlandBonus" whichever world is active when Start
            // runs.
            if (_playerData.NewWorldData[(int)World.ActiveWorld].HasTownSwitchBonus)
            {
                gameDataContext.SetTownSwitchState("greenlandBonus");
                ButtonAnimation(townSwitchBonusButton, true, 19f);
            }
            else
            {
                gameDataContext.SetTownSwitchState("disableBonus");
                ButtonAnimation(townSwitchBonusButton, false, 150f);
            }
        }

        private void OnClickPrestigeBadgeButton()
        {
            PushView("prestige_info_panel");
        }

        /// <summary>
        /// Opens the prestige panel, records the prestige tutorial flag the first time, and stops
        /// the prestige button's attention animation.
        /// </summary>
        private void OnClickPrestigeButton()
        {
            PushView("prestige_panel");

            if (!database.GetBool("prestigeTutorial"))
            {
                database.SetBool("prestigeTutorial", true);
            }
            gameDataContext.UpdatePrestigeButtonAnimation(false);
        }

        /// <summary>
        /// Reruns the whole Start sequence. Listeners are added again through AddListener, and the
        /// services and the PlayerData cache are fetched anew.
        /// </summary>
        public void Init()
        {
            Start();
        }

        private void OnClickRemoveAdsButton()
        {
            PushView("remove_ads_popup");
        }

        /// <summary>
        /// The shop view name gets World.GetWorldTypeString("_") appended, so each world opens its
        /// own shop view.
        /// </summary>
        private void OnShopButtonPressed()
        {
            gameDataContext.SetItemsAvailableInShop(BuildingType.Residential);
            string viewName = "shop_panel_view" + World.GetWorldTypeString("_");
            PushView(viewName);
            // An ad is tried only once the cooldown has passed, or on the first opening. A loaded
            // ad is shown and stamps lastAdShowTime; otherwise a new interstitial is requested and
            // the stamp is left as it was.
            if (Time.time >= lastAdShowTime + dataProvider.GetCoolDownTime() || firstOpen)
            {
                if (AdsController.instance.interstitialAdView.IsLoaded())
                {
                    Debug.Log("Restart cool down : " + Time.time + "-" + lastAdShowTime);
                    lastAdShowTime = Time.time;
                    AdsController.instance.ShowInterstitial();
                }
                else
                {
                    AdsController.instance.RequestInterstitial();
                }
                // On the first opening the stamp is set even when no ad was loaded, so the
                // cooldown runs from that first opening.
                if (firstOpen)
                {
                    lastAdShowTime = Time.time;
                    firstOpen = false;
                }
            }
        }

        /// <summary>
        /// Resolves DataProvider again and reloads the cached cooldown value.
        /// </summary>
        public void RestartCoolDown()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            coolDownTime = dataProvider.GetCoolDownTime();
        }

        private void OnDoubleGoldButtonPressed()
        {
            PushView("double_gold_production_panel");
        }

        private void OnStarterPackButtonPressed()
        {
            PushView("starter_pack_panel");
            OffersGameTracker.SendEvent("click");
        }

        private void OnChangeMainWorldButtonPressed()
        {
            GoGreenLand();
        }

        /// <summary>
        /// Has no effect when the First world is already active. The interstitial needs
        /// showInterstitial true, _dontShowInterstitial false and a real First-world level of at
        /// least 8.
        /// </summary>
        public void GoGreenLand(bool showInterstitial = true)
        {
            if (World.ActiveWorld != WorldType.First)
            {
                World.ActiveWorld = WorldType.First;
                ButtonAnimation(changeMainWorldButton, false, 19f);
                ButtonAnimation(changeSunsetWorldButton, true, 19f);
                ButtonAnimation(changeWinterWorldButton, true, 19f);
                gameDataContext.SetAreaTransitionsPopup("greenland");
                PushView("transitions_panel");
                // The transitions panel closes itself one second after being pushed, through the
                // delayed CloseTransitionsPanel.
                LeanTween.delayedCall(1f, CloseTransitionsPanel);
                ChangeBackground(World.ActiveWorld);
                if (_playerData.NewWorldData[(int)World.ActiveWorld].HasTownSwitchBonus)
                {
                    gameDataContext.SetTownSwitchState("greenlandBonus");
                    ButtonAnimation(townSwitchBonusButton, true, 19f);
                }
                else
                {
                    gameDataContext.SetTownSwitchState("disableBonus");
                    ButtonAnimation(townSwitchBonusButton, false, 150f);
                }
                if (!_dontShowInterstitial)
                {
                    if (showInterstitial && dataProvider.GetRealPlayerLevel(WorldType.First) >= 8)
                    {
                        ShowInterstitialWhenWorlChange();
                    }
                }

                // One-shot flag: it is reset after every actual switch to the First world, whether
                // or not it suppressed an ad.
                _dontShowInterstitial = false;
            }
        }

        /// <summary>
        /// Read and reset only by GoGreenLand in this class; while true it suppresses one
        /// green-world interstitial.
        /// </summary>
        private bool _dontShowInterstitial = false;

        /// <summary>
        /// The three WorldType values each enable exactly one background; any other value hides all
        /// three.
        /// </summary>
        private void ChangeBackground(WorldType worldType)
        {
            backgroundMain.SetActive(worldType == WorldType.First);
            backgroundSunset.SetActive(worldType == WorldType.Second);
            BackgroundWinter.SetActive(worldType == WorldType.Third);
        }

        private void CloseTransitionsPanel()
        {
            CloseView("transitions_panel");
        }

        /// <summary>
        /// Has no effect when the Second world is already active. Unlike GoGreenLand, this path has
        /// no player-level gate on the interstitial.
        /// </summary>
        private void OnChangeSunsetWorldButtonPressed()
        {
            if (World.ActiveWorld != WorldType.Second)
            {
                ButtonAnimation(changeMainWorldButton, true, 19f);
                ButtonAnimation(changeSunsetWorldButton, false, 19f);
                ButtonAnimation(changeWinterWorldButton, true, 19f);
                // The first switch made while the sunset arrow is shown clears that arrow. It also
                // turns on the faster-crates notification flag and clears dontShowFasterCratesIAP.
                if (database.GetBool("showSunsetButtonArrow"))
                {
                    database.SetBool("unlockFasterCratesNotification", true);
                    gameDataContext.UpdateShopButton();
                    gameDataContext.UpdateSunsetButtonAnimation(false);
                    database.SetBool("showSunsetButtonArrow", false);
                    database.SetBool("dontShowFasterCratesIAP", false);
                }
                gameDataContext.SetAreaTransitionsPopup("sunsetland");
                PushView("transitions_panel");
                LeanTween.delayedCall(1f, CloseTransitionsPanel);
                // World.ActiveWorld changes only after the transitions panel has been pushed;
                // ChangeBackground and the town-switch lookup below read the new value.
                World.ActiveWorld = WorldType.Second;
                ChangeBackground(World.ActiveWorld);
                if (_playerData.NewWorldData[(int)World.ActiveWorld].HasTownSwitchBonus)
                {
                    gameDataContext.SetTownSwitchState("sunsetlandBonus");
                    ButtonAnimation(townSwitchBonusButton, true, 19f);
                }
                else
                {
                    gameDataContext.SetTownSwitchState("disableBonus");
                    ButtonAnimation(townSwitchBonusButton, false, 150f);
                }
                // The first entry into the sunset world only records the flag; from the second
                // entry on, an interstitial is tried.
                if (!database.GetBool("sunsetFirstEnter"))
                {
                    database.SetBool("sunsetFirstEnter", true);
                }
                else
                {
                    ShowInterstitialWhenWorlChange();
                }
            }
        }

        /// <summary>
        /// Goes straight to GoStraigtToWinter and skips GoWinterLand's start popup and connectivity
        /// check. Afterwards it clears the winter button arrow.
        /// </summary>
        private void OnChangeWinterWorldButtonPressed()
        {
            if (World.ActiveWorld != WorldType.Third)
            {
                ButtonAnimation(changeMainWorldButton, true, 19f);
                ButtonAnimation(changeSunsetWorldButton, true, 19f);
                ButtonAnimation(changeWinterWorldButton, false, 19f);
                GoStraigtToWinter();

                database.SetBool("showWinterButtonArrow", false);
                gameDataContext.UpdateWinterButtonAnimation(false);
            }
        }

        /// <summary>
        /// Puts the event popup in its Soon state, sends the PreEvent funnel step and opens the
        /// event panel.
        /// </summary>
        private void ShowWinterEventSoonPopup()
        {
            gameDataContext.SetEventPopupState(WinterEventPopupState.Soon);
            EventFunnelTracker.SendEvent(EventFunnelStepType.PreEvent);
            PushView("event_panel");
        }

        /// <summary>
        /// Shown only if the player has more than zero experience in the Third world. The
        /// experience comes from freshly fetched PlayerData, while the chest state comes from the
        /// cached _playerData.
        /// </summary>
        private void ShowWinterEventEndPopup()
        {
            var playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            PlayerNewWorldData worldData = playerData.NewWorldData[(int)WorldType.Third];
            if (worldData.Exp > 0)
            {
                gameDataContext.SetEventPopupState(WinterEventPopupState.EventEnd, _playerData.WinterChestData.State);
                PushView("event_panel");
            }
        }

        /// <summary>
        /// Assigned in Start; any method that dereferences it before Start has run throws
        /// NullReferenceException.
        /// </summary>
        private PlayerData _playerData;

        /// <summary>
        /// Takes one of three paths. The first time it runs, it shows the Go popup and persists
        /// HasSeenStartPopup. After that, outside winter it runs a connectivity check before
        /// switching, and inside winter it calls GoStraigtToWinter directly, which shows the event
        /// panel.
        /// </summary>
        public void GoWinterLand()
        {
            if (_playerData.WinterEventData != null && !_playerData.WinterEventData.HasSeenStartPopup)
            {
                gameDataContext.SetEventPopupState(WinterEventPopupState.Go);
                PushView("event_panel");
                _playerData.WinterEventData.HasSeenStartPopup = true;
                dataProvider.PersistPlayerData();
            }
            else
            {
                if (World.ActiveWorld != WorldType.Third)
                {
                    PushView("loading_panel");
                    // The check runs as a coroutine. On success it calls GoStraigtToWinter; on
                    // failure it closes the loading panel and opens the event error panel.
                    SceneAttachment.AttachCoroutine(ConnectionController.Instance.Connect(StandIn.Servers.ServerSettings.ConnectivityUrl, GoStraigtToWinter, () =>
                        {
                            CloseView("loading_panel");
                            PushView("event_error_panel");
                        }));
                }
                else
                {
                    GoStraigtToWinter();
                }
            }
        }

        /// <summary>
        /// Outside the Third world it performs the switch. Inside the Third world it shows the
        /// event panel instead. Both paths end by sliding in the main and sunset world buttons.
        /// </summary>
        private void GoStraigtToWinter()
        {
            if (World.ActiveWorld != WorldType.Third)
            {
                CloseAllViews();
                PushView("transitions_panel");
                LeanTween.delayedCall(1f, CloseTransitionsPanel);
                World.ActiveWorld = WorldType.Third;
                ChangeBackground(World.ActiveWorld);
                gameDataContext.SetAreaTransitionsPopup("winterland");
                PushView("transitions_panel");
                if (_playerData.NewWorldData[(int)World.ActiveWorld].HasTownSwitchBonus)
                {
                    gameDataContext.SetTownSwitchState("winterlandBonus");
                    ButtonAnimation(townSwitchBonusButton, true, 19f);
                }
                else
                {
                    gameDataContext.SetTownSwitchState("disableBonus");
                    ButtonAnimation(townSwitchBonusButton, false, 150f);
                }

                // The first entry into winter only records the flag. Later entries try an
                // interstitial, but only if the real First-world level is at least 8.
                if (!database.GetBool("winterFirstEnter"))
                {
                    database.SetBool("winterFirstEnter", true);
                }
                else
                {
                    if (dataProvider.GetRealPlayerLevel(WorldType.First) >= 8)
                    {
                        ShowInterstitialWhenWorlChange();
                    }
                }
                
                EventFunnelTracker.SendEvent(EventFunnelStepType.Click);
            }
            else
            {
                // Example: a chest state of Gold gives MaxLevel, and any other state, None
                // included, gives SilverGold.
                var winterEventPopupState =
                    _playerData.WinterChestData.State != WinterChestState.Gold ? WinterEventPopupState.SilverGold : WinterEventPopupState.MaxLevel;
                gameDataContext.SetEventPopupState(winterEventPopupState);
                PushView("event_panel");
            }

            ButtonAnimation(changeMainWorldButton, true, 19f);
            gameDataContext.UpdateGreenlandWorldButtons(true);
            ButtonAnimation(changeSunsetWorldButton, true, 19f);
        }

        /// <summary>
        /// FirstChangedWorld is read before it is written, so the local value holds the previous
        /// state and the very first world change ever only stores the flag. After that, once the
        /// cooldown has passed or on the first change of the session, a loaded interstitial is
        /// shown and the town-switch bonus is granted for the active world. If no interstitial is
        /// loaded, one is requested.
        /// </summary>
        private void ShowInterstitialWhenWorlChange()
        {
            bool FirstChangedWorld = database.GetBool("FirstChangedWorld");
            if (Time.time >= lastAdShowTime + dataProvider.GetCoolDownTime() || firstWorldChange)
            {
                if (FirstChangedWorld)
                {
                    if (AdsController.instance.interstitialAdView.IsLoaded())
                    {
                        Debug.Log("Restart cool down : " + Time.time + "-" + lastAdShowTime);
                        lastAdShowTime = Time.time;
                        AdsController.instance.ShowInterstitial();
                        ButtonAnimation(townSwitchBonusButton, true, 19f);
                        string newState = "greenlandBonus";
                        // Maps the active world to the town-switch state string; a value outside
                        // the three cases keeps "greenlandBonus".
                        switch (World.ActiveWorld)
                        {
                            case WorldType.First:
                                newState = "greenlandBonus";
                                break;
                            case WorldType.Second:
                                newState = "sunsetlandBonus";
                                break;
                            case WorldType.Third:
                                newState = "winterlandBonus";
                                break;
                        }
                        dataProvider.SetTownSwitchBonus(World.ActiveWorld, true);
                        gameDataContext.SetTownSwitchState(newState);
                    }
                    else
                    {
                        AdsController.instance.RequestInterstitial();
                    }
                    if (firstWorldChange)
                    {
                        firstWorldChange = false;
                    }
                }
            }
            // Stores the flag, which allows ads and bonuses from the next world change on.
            if (!FirstChangedWorld)
            {
                database.SetBool("FirstChangedWorld", true);
            }
            // Remove-ads players get the same bonus without an ad, under the same cooldown. This
            // branch restamps lastAdShowTime, so a grant here also delays the next bonus. A player
            // with a loaded ad can pass both branches in one call.
            if (dataProvider.IsRemoveAds())
            {
                if (Time.time >= lastAdShowTime + dataProvider.GetCoolDownTime() || firstWorldChange)
                {
                    if (FirstChangedWorld)
                    {
                        ButtonAnimation(townSwitchBonusButton, true, 19f);
                        string newState = "greenlandBonus";
                        switch (World.ActiveWorld)
                        {
                            case WorldType.First:
                                newState = "greenlandBonus";
                                break;
                            case WorldType.Second:
                                newState = "sunsetlandBonus";
                                break;
                            case WorldType.Third:
                                newState = "winterlandBonus";
                                break;
                        }
                        dataProvider.SetTownSwitchBonus(World.ActiveWorld, true);
                        gameDataContext.SetTownSwitchState(newState);
                        lastAdShowTime = Time.time;
                    }
                }
            }
        }

        private void OnSettingsButtonPressed()
        {
            Debug.Log("Settings settings ");
            PushView("settings_panel");
        }

        private void OnDropIncreaseButtonPressed()
        {
            PushView("currency_shop_view");
        }

        private void OnSunsetCrateTimerRewardedButtonPressed()
        {
            PushView("faster_crates_popup");
        }

        private void OnAchievementsButtonPressed()
        {
            PushView("achievement_panel");
        }

        /// <summary>
        /// Opens the chest panel, stops the chest button animation and records the chest tutorial
        /// flag.
        /// </summary>
        private void OnWinterChestButtonPressed()
        {
            PushView("winter_chest_panel");
            gameDataContext.UpdateWinterChestButtonAnimation(false);
            database.SetBool("winterChestButtonTutorial", true);
        }

        /// <summary>
        /// Refreshes the purchase indicators and the crate sprites from DataProvider. Start calls
        /// it, and it is public so it can be called again after purchases change.
        /// </summary>
        public void CheckProgressButtonIndicatorState()
        {
            // True when at least one booster is still unpurchased and the First-town level has
            // reached showDropIncreaseLevel.
            var hasUnpurchasedBoosterAndIsUnlocked = !dataProvider.HasPurchasedAllBoosters() && !(dataProvider.GetPlayerLevel(WorldType.First) < dataProvider.GetSingleData<GameConfig>("Data/gameConfig").showDropIncreaseLevel);

            // Each indicator mirrors its own purchase; the 4X check below then hides the plain one
            // so the two never show together.
            dropIncreaseIndicator.gameObject.SetActive(dataProvider.HasPurchasedDropIncrease());
            dropIncreaseIndicator4X.gameObject.SetActive(dataProvider.HasPurchasedDropIncrease4X());

            if (dataProvider.HasPurchasedDropIncrease4X())
            {
                dropIncreaseIndicator.gameObject.SetActive(false);
            }


            mysteryBoxIndicator.gameObject.SetActive(dataProvider.HasPurchasedMoreMystery());
            mysteryBoxIndicator75.gameObject.SetActive(dataProvider.HasPurchasedMoreMystery75());

            if (dataProvider.HasPurchasedMoreMystery75())
            {
                mysteryBoxIndicator.gameObject.SetActive(false);
            }

            // Normal keeps a separate texture for each world. Tiers two to seven load one shared
            // texture per tier, and any other enum value throws ArgumentOutOfRangeException.
            BetterCrateType betterCrateType = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType;

            string crateSpritePathGreenland = "Textures/Crate_ui";
            string crateSpritePathSunset = "Textures/Sunset_Crate_ui";
            string crateSpritePathWinter = "Textures/Winter_Crate_ui";

            switch (betterCrateType)
            {
                case BetterCrateType.Normal:
                    crateSpritePathGreenland = "Textures/Crate_ui";
                    crateSpritePathSunset = "Textures/Sunset_Crate_ui";
                    crateSpritePathWinter = "Textures/Winter_Crate_ui";
                    break;
                case BetterCrateType.TierTwo:
                    crateSpritePathGreenland = "Textures/Crate_lvl2_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl2_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl2_ui";
                    break;
                case BetterCrateType.TierThree:
                    crateSpritePathGreenland = "Textures/Crate_lvl3_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl3_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl3_ui";
                    break;
                case BetterCrateType.TierFour:
                    crateSpritePathGreenland = "Textures/Crate_lvl4_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl4_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl4_ui";
                    break;
                case BetterCrateType.TierFive:
                    crateSpritePathGreenland = "Textures/Crate_lvl5_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl5_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl5_ui";
                    break;
                case BetterCrateType.TierSix:
                    crateSpritePathGreenland = "Textures/Crate_lvl6_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl6_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl6_ui";
                    break;
                case BetterCrateType.TierSeven:
                    crateSpritePathGreenland = "Textures/Crate_lvl7_ui";
                    crateSpritePathSunset = "Textures/Crate_lvl7_ui";
                    crateSpritePathWinter = "Textures/Crate_lvl7_ui";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            // Resources.Load returns null for a path that is not found, which leaves the image
            // with no sprite.
            betterCratesImage.sprite = Resources.Load<Sprite>(crateSpritePathGreenland);
            betterSunsetCratesImage.sprite = Resources.Load<Sprite>(crateSpritePathSunset);
            betterWinterCratesImage.sprite = Resources.Load<Sprite>(crateSpritePathWinter);
        }

        private void OnScreenTapped()
        {
            CloseCurrentView();
        }

        /// <summary>
        /// Editor-only shortcuts: T pushes and D closes the unsuffixed "shop_panel_view", without
        /// the world suffix the shop button adds.
        /// </summary>
        void Update()
        {
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.T))
                {
                    PushView("shop_panel_view");
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    CloseView("shop_panel_view");
                }
            }
        }

        /// <summary>
        /// A tap is a LeftMouseDown followed by a LeftMouseUp, while no transition is running and
        /// the pointer is not over a UI object. The method always returns false.
        /// </summary>
        public bool OnActionTrigger(string actionID, UnityEngine.EventSystems.EventSystem current)
        {
            if (actionID == "LeftMouseDown")
            {
                leftMouseDown = true;
            }
            else if (actionID == "LeftMouseUp")
            {
                if (leftMouseDown && !IsInTransition() && !Utils.IsUIObject(current))
                {
                    OnScreenTapped();
                }
                leftMouseDown = false;
            }

            return false;
        }

        public bool OnActionEnd(string actionID, UnityEngine.EventSystems.EventSystem current)
        {
            return false;
        }

        /// <summary>
        /// enable slides the button to x = -60 over 0.2 s; otherwise it goes to disableXPos.
        /// Callers pass 19 for world buttons and 150 for the town-switch button.
        /// </summary>
        public void ButtonAnimation(Button button, bool enable, float disableXPos = 19f)
        {
            RectTransform changeWorldButtonRectTransform = button.GetComponent<RectTransform>();
            if (enable)
            {
                LeanTween.moveX(changeWorldButtonRectTransform, -60f, 0.2f);
            }
            else
            {
                LeanTween.moveX(changeWorldButtonRectTransform, disableXPos, 0.2f);
            }
        }

        /// <summary>
        /// Claiming hides the button and clears the stored bonus for the active world. It then
        /// grants 20 seconds of base gold production: at 3.5 per second, produce is 70.
        /// </summary>
        private void OnClickTownSwitchBonusButton()
        {
            AudioController.Inst.PlayEffect("buildingUnlocked");
            ButtonAnimation(townSwitchBonusButton, false, 150f);
            dataProvider.SetTownSwitchBonus(World.ActiveWorld, false);
            gameDataContext.SetTownSwitchState("disableBonus");
            PlayWorldChangeBonusAnimation("bonus");
            var baseGoldPerSecond = gameDataContext.GetNoGoldPerSecond(World.ActiveWorld);
            var produce = baseGoldPerSecond * 20;
            dataProvider.AddSoftCurrency(produce, World.ActiveWorld);
        }

        /// <summary>
        /// Pays the chest claimed in the active world, advances the chest with Claim, then re-reads
        /// the state to decide whether the button stays available for a next chest.
        /// </summary>
        private void OnClickWinterChestBonusButton()
        {
            // claim
            PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            WinterChestData chestData = playerData.WinterChestData;

            List<WinterPrizeData> winterPrizeList = dataProvider.GetSingleData<WinterPrizeDataList>("Data/Buildings/winterPrizeData").WinterPrizeData;
            // WinterPrizeData is indexed by the chest state value, so the list order must match
            // the WinterChestState enum. The row is the one of the chest claimed in this world.
            WinterPrizeData winterForChest = winterPrizeList[(int)chestData.GetChestState(World.ActiveWorld)];

            // The First world pays CoinPrizeSec seconds of production and the other worlds pay
            // BucksPrizeSec. Example: CPS 12 and 30 seconds give 360.
            int secondsBonus = World.ActiveWorld == WorldType.First ? winterForChest.CoinPrizeSec : winterForChest.BucksPrizeSec;
            double CPS = AchievementManager.Instance.GetRawCurrencyPerSecond(World.ActiveWorld);
            double coinsToGive = CPS * secondsBonus;
            dataProvider.AddSoftCurrency(coinsToGive, World.ActiveWorld);

            // oldState keeps the claimed chest, because Claim changes the state; the badge update
            // below uses the claimed chest, not the next one.
            WinterChestState chestState = chestData.GetChestState(World.ActiveWorld);
            WinterChestState oldState = chestState;
            chestData.Claim(chestState, World.ActiveWorld);
            dataProvider.PersistPlayerData();

            PlayWorldChangeBonusAnimation("winter_chest_bonus");

            gameDataContext.SetWinterChestBonusButton(false);
            chestState = chestData.GetChestState(World.ActiveWorld);
            string switchState = null;
            switch (chestState)
            {
                case WinterChestState.Bronze:
                    switchState = "bronzeChestBonus";
                    break;
                case WinterChestState.Silver:
                    switchState = "silverChestBonus";
                    break;
                case WinterChestState.Gold:
                    switchState = "goldChestBonus";
                    break;
                default:
                    break;
            }
            // Only a Bronze, Silver or Gold state after the claim sends the Claim event and shows
            // the button again; any other state leaves it hidden.
            if (switchState != null)
            {
                EventRewardTracker.SendEvent(EventRewardStepType.Claim, chestState);
                gameDataContext.SetWinterChestBonusSwitchState(switchState);
                gameDataContext.SetWinterChestBonusButton(true);
            }

            // The enum is concatenated by name, giving for example
            // "ui.topbar.winter.badge.state.Third".
            string stateKey = "ui.topbar.winter.badge.state." + World.ActiveWorld;
            gameDataContext.SetValue(stateKey, oldState);
            playerData.WinterBadgeData.SetWinterBadge(oldState);
            string keyCount = "ui.topbar.winter.badge.count." + oldState;
            gameDataContext.SetValue(keyCount, playerData.WinterBadgeData.GetWinterBadgeCount(oldState));
            dataProvider.PersistPlayerData();
        }

        /// <summary>
        /// Does nothing unless an object tagged CurrencyIcon exists. An object tagged
        /// floatingBonusObjectName must also exist. The floating text always shows 20 times the
        /// base gold per second, the town-switch formula, whichever caller plays it.
        /// </summary>
        public void PlayWorldChangeBonusAnimation(string floatingBonusObjectName = "bonus")
        {
            Debug.Log("played world change bonus animation");
            GameObject icon = GameObject.FindGameObjectWithTag("CurrencyIcon");

            string particleType = "goldFX";
            // Picks the pooled particle for the active world; any other value keeps "goldFX".
            switch (World.ActiveWorld)
            {
                case WorldType.First:
                    particleType = "goldFX";
                    break;
                case WorldType.Second:
                    particleType = "bucksFX";
                    break;
                case WorldType.Third:
                    particleType = "winterFX";
                    break;
            }


            if (icon != null)
            {
                var pos = GameObject.FindGameObjectWithTag(floatingBonusObjectName).transform.position;
                GameObject floatingBonus = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("floatingBonusFX");
                GameObject mergeFX = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("mergeFX");

                Vector3 floatingBonusWorldPos = pos;
                // The effect sits one unit past the camera's z, and its scale follows
                // orthographicSize so its on-screen size stays steady across zoom. Example: a size
                // of 5 gives a scale of 0.5.
                floatingBonusWorldPos.z = Camera.main.transform.position.z + 1;
                floatingBonus.transform.position = floatingBonusWorldPos;
                floatingBonus.transform.localScale = Vector3.one / 10 * Camera.main.orthographicSize;

                var floatingBonusComponent = floatingBonus.GetComponent<FloatingGameObject>();
                var baseGoldPerSecond = gameDataContext.GetNoGoldPerSecond(World.ActiveWorld);
                var produce = baseGoldPerSecond * 20;
                floatingBonusComponent.SetText(string.Format("{0:0.00}", produce), Color.white);
                // The cast relies on FloatingGameObjectType having the same numeric values as
                // WorldType.
                floatingBonusComponent.SetImageType((FloatingGameObjectType)World.ActiveWorld);
                floatingBonusComponent.Animate();

                mergeFX.transform.position = floatingBonusWorldPos;
                mergeFX.transform.localScale = Vector3.one / 10 * Camera.main.orthographicSize;

                float movementTime = 1f;
                GameObject xpFX = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject(particleType);
                xpFX.transform.position = pos;
                xpFX.transform.localScale = Vector3.one / 8 * Camera.main.orthographicSize;
                // The particle flies to the currency icon in 1 s and is deactivated 1 s after it
                // arrives.
                LeanTween.move(xpFX, icon.transform.position, movementTime).setOnComplete(() =>
                {
                    LeanTween.delayedCall(movementTime, () =>
                    {
                        xpFX.SetActive(false);
                    });
                });

                // At 1 s the icon's running tweens are cancelled and its scale is reset, then it
                // pulses to twice its size and back, 0.15 s each way.
                LeanTween.delayedCall(movementTime, () =>
                {
                    LeanTween.cancel(icon);
                    icon.transform.localScale = Vector3.one;
                    LeanTween.scale(icon, Vector3.one * 2, .15f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
                    {
                        LeanTween.scale(icon, Vector3.one, .15f).setEase(LeanTweenType.easeInCubic);
                    });
                });
            }
        }

        /// <summary>
        /// Refreshes the chest bonus button and the starter pack button for the newly active world.
        /// </summary>
        public void OnWorldChanged(WorldType oldtype)
        {
            ShowWinterChestBonusButtons();
            gameDataContext.UpdateStarterpackButtonActive();
        }

        /// <summary>
        /// The button shows whenever the active world's chest state is not None. State strings come
        /// only from Bronze, Silver and Gold; anything else stays "disableChestBonus". Each call
        /// made while in the Third world sends the Success funnel event.
        /// </summary>
        public void ShowWinterChestBonusButtons()
        {
            string state = "disableChestBonus";
            gameDataContext.SetWinterChestBonusButton(false);
            WinterChestData chestData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").WinterChestData;
            WinterChestState chestState = chestData.GetChestState(World.ActiveWorld);
            switch (chestState)
            {
                case WinterChestState.Bronze:
                    state = "bronzeChestBonus";
                    break;
                case WinterChestState.Silver:
                    state = "silverChestBonus";
                    break;
                case WinterChestState.Gold:
                    state = "goldChestBonus";
                    break;
            }

            gameDataContext.SetWinterChestBonusButton(!(chestState == WinterChestState.None));
            if (World.ActiveWorld == WorldType.Third)
            {
                EventFunnelTracker.SendEvent(EventFunnelStepType.Success);
            }

            gameDataContext.SetWinterChestBonusSwitchState(state);
        }
    }
}
