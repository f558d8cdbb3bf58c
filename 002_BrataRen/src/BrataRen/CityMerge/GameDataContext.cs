/*
 * Holds one shared data-binding context through which game code publishes display values (text,
 * colours, sprites, flags and state names) under dotted string keys for bound UI to read. Most
 * methods read player data, config and purchase status from the DataProvider service, format or
 * derive a value, and write it with SetValue, often passing a WorldType so each world keeps its
 * own value. Shop and store lists are loaded as objects under a root key, and a comma-separated
 * list of item paths such as "root.0,root.1" is then published. Rewarded-video progress,
 * starter-pack rotation and prestige tutorial flags are written back into the cached PlayerData
 * object, and AvailablePacks, StoreItems and the per-world gold rates persist between calls.
 * Several methods read the _dataProvider field directly instead of the lazy DataProvider property,
 * so they depend on an earlier call having filled it.
 */
namespace BrataRen.CityMerge
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Framework.DataBinding.Core;
    using Framework.Logger;
    using Framework.Pooling;
    using Framework.Services;
    using Framework.Services.Database;
    using Data;
    using Game.Scripts.Controllers;
    using Game.Scripts.Utils;
    using Trackers;
    using UI.Views;
    using UnityEngine;
    using WorldArea;
    using Game.Scripts.Controllers.UI.Panels;

    /// <summary>
    /// The context instance exposed to the DataBinding framework
    /// </summary>
    public class GameDataContext : Context
    {
        /// <summary>
        /// The panel will be able to get the height of the experience bar by looking up the context value at this key
        /// </summary>
        //Changing these UI Keys may require the Data Binding plugin to be reinitialised (reimported)
        public const string PLAYER_EXP_UI_KEY = "player.curr_experience";
        
        public const string PLAYER_EXP_TEXT_UI_KEY = "player.curr_exp.text";
        
        /// <summary>
        /// The level panel will be able to get the level of the player by looking up the context value at this key
        /// </summary>
        public const string PLAYER_LEVEL_UI_KEY = "player.curr_level";

        /// <summary>
        /// Used to reference the player's currency amount
        /// </summary>
        public const string PLAYER_SOFT_CURR_KEY = "player.curr_soft_currency";

        public const string PLAYER_HARD_CURR_KEY = "player.curr_hard_currency";

        public const string PLAYER_LOCAL_NOTIFICATIONS_KEY = "player.local_notifications";

        /// <summary>
        /// Used to reference list of Strings of available buildings
        /// </summary>
        public const string SHOP_ITEM_LIST_KEY = "shop.items";

        public const string SHOP_BUILDING_LIST_KEY = "shop.building_item";

		/// <summary>
		/// Used to reference the Popup to open after discovering a new building
		/// </summary>
		public const string DISCOVERED_BUILDING_IMAGE_KEY = "ui.popup.unlock.image";

		public const string DISCOVERED_BUILDING_TITLE_KEY = "ui.popup.unlock.title";
        
        public const string DISCOVERED_WINTER_CHEST_IMG = "ui.popup.winter_chest.state";

		public const string INFO_POPUP_TITLE_KEY = "ui.popup.info.title";
		public const string WARNING_POPUP_TITLE_KEY = "ui.popup.warning.title";

		public const string INFO_POPUP_DESCRIPTION_KEY = "ui.popup.info.description";
		
		public const string WARNING_POPUP_DESCRIPTION_KEY = "ui.popup.warning.description";
        
        public const string WARNING_POPUP_ACCEPT_KEY = "ui.popup.warning.accept";

		public const string INFO_DIAMOND_DESCRIPTION_KEY = "ui.popup.diamond.description";

		public const string INFO_POPUP_TITLE_IMAGE_KEY = "ui.popup.info.title.img";

		public const string ACCUMULATED_CURRENCY_POPUP_TITLE_KEY = "ui.popup.accumulated.title";

		public const string ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_KEY = "ui.popup.accumulated.description";
		public const string ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_DOUBLE_KEY = "ui.popup.accumulated.description.double";

		public const string ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_DOUBLE_AMOUNT_KEY =
			"ui.popup.accumulated.description.double.amount";

        public const string UI_REWARDED_DOUBLE_OFFLINE_GAIN_REWARDED_BUTTON_STATE = "ui.doubleOfflineRewardedButton.rewardedButton.state";

        public const string UI_WORLD_SUNSET = "ui.world.sunset";
        public const string UI_WORLD_MAIN = "ui.world.main";
        public const string UI_WORLD_WINTER = "ui.world.winter";

        public const string UI_INGAME_NOTIFICATION_SUNSET_FULL = "ui.ingame.notification.sunset.full";

        public const string UI_INGAME_NOTIFICATION_WINTER_FULL = "ui.ingame.notification.winter.full";

		public const string UI_INGAME_NOTIFICATION_SHOP_NEW = "ui.ingame.notification.shop.new";
		
		public const string UI_INGAME_SHOPBUTTON_ACTIVE = "ui.ingame.shopbutton.active";

        public const string UI_INGAME_REMOVEADS_ACTIVE = "ui.ingame.removeads.active";

        public const string UI_STARTERPACK_BUTTON_ACTIVE = "ui.starterpack.button.active";

        public const string UI_INGAME_NOTIFICATION_GREEENLAND_FULL = "ui.ingame.notification.greenland.full";
        
        public const string UI_INGAME_NOTIFICATION_NEW_ACHIEVEMENT = "ui.ingame.notification.achievement.new";
        
        public const string UI_INGAME_NOTIFICATION_NEW_WINTERCHEST = "ui.ingame.notification.winterchest.new";

        public const string SUNSET_BUTTON_ANIMATION = "ui.sunset.button.animation";
        public const string PRESTIGE_BADGE_BUTTON_ANIMATION = "ui.prestige_badge.button.animation";
        public const string PRESTIGE_BUTTON_ANIMATION = "ui.prestige.button.animation";
        public const string WINTERCHEST_BUTTON_ANIMATION = "ui.winterchest.button.animation";
        public const string WINTER_BUTTON_ANIMATION = "ui.winter.button.animation";
		public const string AREA_TRANSITIONS = "ui.area.transitions";

		public const string SHOP_BACKGROUND = "shopBackground";

        public const string UI_SHOP_GREENLAND = "ui.shop.button.greenland";
        public const string UI_SHOP_SUNSET = "ui.shop.button.sunset";
        public const string UI_SHOP_WINTER = "ui.shop.button.winter";

        public const string UI_EVENTPOPUP_STATE = "ui.eventpopup.state"; 
        public const string UI_EVENTPOPUP_YOUGOT_STATE = "ui.eventpopup.yougot.state";
        
        public const string UI_SETTINGS_SOUND_IMAGE = "ui.settings.sound";
        public const string UI_SETTINGS_MUSIC_IMAGE = "ui.settings.music";
        public const string UI_SETTINGS_SOUND_TEXT = "ui.settings.soundtext";
        public const string UI_SETTINGS_MUSIC_TEXT = "ui.settings.musictext";

        public const string UI_TOWNSWITCH_STATE = "ui.townswitch.states";        
        public const string UI_WINTER_CHEST_BONUS_STATE = "ui.winter_chest_bonus.states";
        public const string UI_WINTER_CHEST_BONUS_ACTIVE = "ui.winter_chest_bonus.active";
        public const string UI_WINTER_CHEST_ACTIVE = "ui.bottom.button.winter_chest.active";
        public const string UI_WINTER_CHEST_BADGE_COUNT = "ui.topbar.winter.badge.count";
        public const string UI_POPUP_REWARDED_ERROR_TEXT = "ui.popup.rewarded.error.text";

        public const string UI_NEW_WINTER_CHEST_POPUP_TITLE = "ui.popup.winterchest.chest_text";
        public const string UI_NEW_WINTER_CHEST_POPUP_BADGE_TEXT = "ui.popup.winterchest.new_chest_badge";
        public const string UI_NEW_WINTER_CHEST_POPUP_BADGE_STATE = "ui.popup.winterchest.new_chest_badge.state";
        public const string UI_NEW_WINTER_CHEST_POPUP_COIN_TEXT = "ui.popup.winterchest.new_chest_coin";
        public const string UI_NEW_WINTER_CHEST_POPUP_BUCKS_TEXT = "ui.popup.winterchest.new_chest_bucks";

        public const string UI_REWARDED_DOUBLE_OFFLINE_GAIN_BUTTON_STATE = "ui.doubleOfflineRewardedButton.state";
        public const string UI_REWARDED_DOUBLE_GOLD_PRODUCTION_BUTTON_STATE = "ui.doubleGoldProductionRewardedButton.state";
        public const string UI_REWARDED_MYSTERYBOX_RESPIN_BUTTON_STATE = "ui.mysteryBoxRewardedButton.state";
        public const string UI_REWARDED_FASTERCRATES_BUTTON_STATE = "ui.fasterCratesRewardedButton.state";

        public const string UI_WORLD_BUTTON_CHANGE = "ui.button.world.change";
        public const string UI_GREENLAND_WORLD_BUTTON_CHANGE = "ui.button.world.change.greenland";
        public const string UI_SUNSETLAND_WORLD_BUTTON_CHANGE = "ui.button.world.change.sunsetland";
        public const string UI_WINTER_WORLD_BUTTON_CHANGE = "ui.button.world.change.winter";

        public  const string UI_SHOP_NOTIFICATION_NEW_ITEM = "ui.shop.notification.newitem";

        public const string UI_POPUP_BADGE_TEXT = "ui.popup.winter_chest.badge_text";
        public const string UI_POPUP_COIN_TEXT = "ui.popup.winter_chest.coin_text";
        public const string UI_POPUP_BUCKS_TEXT = "ui.popup.winter_chest.bucks_text";
        public const string UI_POPUP_PRESTIGE_BADGE_ID = "ui.popup.prestige.badgeId";
        public const string UI_POPUP_PRESTIGE_BADGE_ID_INFO = "ui.popup.prestige.badgeid.info";
        public const string UI_POPUP_PRESTIGE_BADGE_INFO = "ui.popup.prestige.badgeInfo";
        public const string UI_POPUP_DOUBLEGOLD_FILL_STATE = "ui.doublegold.fill.state";
        
		public const string GOLD_PER_SEC = "ui.goldpersecond";
		
		public const string GOLD_PER_SEC_TAG = "ui.goldpersecond.tag";

        public const string SHOP_NOTIFICATION = "ui.shop.notification";

        public const string MYSTERY_BOX_BUILDING_IMAGE = "ui.popup.mystery_box.image_new";

        public const string MYSTERY_BOX_BUILDING_NAME = "ui.popup.mystery_box.name";

        public const string MYSTERY_BOX_RESPIN_PRICE = "ui.popup.mystery_box.cost";

        public const string MYSTERY_BOX_REPLENISH_TIME = "ui.popup.mysteryBox.purchaseTime";

        public const string MYSTERY_BOX_OPEN_TITLE= "ui.popup.mystery_box.open.title";

        public const string DROP_INCREASE_COST = "ui.popup.shop.dropincrease.cost";

        public const string CURRENCY_STORE_LIST_KEY = "currShop.items";

        public const string CURRENCY_STORE_ITEM_LIST_KEY = "store.currency_item";
        
        public const string ACHIEVEMENTS_LIST_KEY = "achievements.items";
        
        public const string ACHIEVEMENTS_ITEM_LIST_KEY = "achievements_item";

        public const string DOUBLE_GOLD_PRODUCTION_ACTIVE = "ui.popup.doublegoldproduction.active";
        
        public const string DOUBLE_GOLD_PRODUCTION_TIME_TEXT = "ui.popup.doublegoldproduction.time.text";

        public const string EVENT_REMAINING_TIME_TEXT = "ui.event.remaining.time.text";
        
        public const string EVENT_REMAINING_TIME_POPUP_TEXT = "ui.event.remaining.time.popup.text";

        public const string EVENT_REMAINING_TIME_ACTIVE = "ui.event.timer";

        public const string DOUBLE_GOLD_PRODUCTION_TIME_FIll = "ui.popup.doublegoldproduction.time.fill";

        public const string DOUBLE_GOLD_PRODUCTION_COLOR = "ui.main.doublegoldproduction.color";
        public const string DOUBLE_GOLD_PRODUCTION_COLOR_DROP = "ui.main.doublegoldproduction.color.drop";

        public const string TOPBAR_POSITION = "topbar.position";
        public const string TOPBAR_BADGE_STATE = "ui.topbar.winter.badge.state";
        public const string TOPBAR_PRESTIGE_BADGE_STATE = "ui.topbar.prestige.badge.state";
        public const string TOPBAR_PRESTIGE_BADGE_ID = "ui.topbar.prestige.badgeId";

        public const string WINTER_CHEST_POPUP_BIG_IMAGE = "ui.popup.winter_chest.big_img";
        public const string WINTER_CHEST_POPUP_BOTTOM_BADGE = "ui.popup.winter_chest.bottom_ribbon.chest";
        public const string WINTER_CHEST_BAR_BRONZE_TEXT = "ui.popup.winter_chest.bronze_target";
        public const string WINTER_CHEST_BAR_SILVER_TEXT = "ui.popup.winter_chest.silver_target";
        public const string WINTER_CHEST_BAR_GOLD_TEXT = "ui.popup.winter_chest.gold_target";

        public const string SUNSET_CRATE_TIMER_REWARDED_BUTTON_ACTIVE = "ui.sunset.cratetimerrewarded.button.active";
        
        public const string WINTER_CRATE_TIMER_REWARDED_BUTTON_ACTIVE = "ui.winter.cratetimerrewarded.button.active";

        public const string SUNSET_TOPBAR_POSITION = "topbar.sunset.position";
        
        public const string WINTER_TOPBAR_POSITION = "topbar.winter.position";

        public const string SUNSET_CRATE_TIMER_BUTTON_COLOR = "ui.sunset.cratetimer.button.color";
        
        public const string WINTER_CRATE_TIMER_BUTTON_COLOR = "ui.winter.cratetimer.button.color";
        
        public const string SUNSET_CRATE_TIMER_BUTTON_COLOR_DROP = "ui.sunset.cratetimer.button.color.drop";
        
        public const string WINTER_CRATE_TIMER_BUTTON_COLOR_DROP = "ui.winter.cratetimer.button.color.drop";

        public const string SUNSET_CRATE_TIMER = "ui.sunset.cratetimer.timer";

		public const string STARTERPACK_REMAINING_TIME = "ui.starterpack.remaining.time.text";

		public const string WINTER_CRATE_TIMER = "ui.winter.cratetimer.timer";
        
        public const string SUNSET_CRATE_TIMER_ACTIVE = "ui.sunset.cratetimer.timer.active";
        
        public const string WINTER_CRATE_TIMER_ACTIVE = "ui.winter.cratetimer.timer.active";
        
        public const string SUNSET_FASTERCRATE_SLOW_TIME = "ui.fastercrates.slow";
        public const string SUNSET_FASTERCRATE_FAST_TIME = "ui.fastercrates.fast";
        public const string SUNSET_FASTERCRATE_2XICON_ACTIVE = "ui.fastercrates.2xicon.active";

        public const string REMOVEADS_TEXT_ACTIVE = "removeads.text.active";

        public const string PRESTIGE_BUTTON_ACTIVE = "ui.button.world.prestige";

		public const string PRESTIGE_INFO_TEXT = "ui.popup.prestige.infotext";
        
        public const string PRESTIGE_INFO_TEXT_ACCEPT = "ui.popup.prestige.infotext_accept";
        public const string PRESTIGE_INFO_TEXT_ACCEPT2 = "ui.popup.prestige.infotext_accept_2";

        public const string STARTERPACK_BUTTON_IMAGE_STATE = "ui.game.starterpack.button.items.image.state";

        public const string STARTERPACK_POPUP_TITLE_TEXT = "ui.starterpack.popup.title";

        public const string STARTERPACK_POPUP_ITEM_STATE = "ui.starterpack.item.state";

        public const string STARTERPACK_POPUP_ITEM_COINSBUCKS_STATE = "ui.starterpack.coinsbucks.state";

		public const string STARTERPACK_POPUP_ITEM_COINS_DESCRIPTION_TEXT = "ui.starterpack.coins.item.description";

        public const string STARTERPACK_POPUP_ITEM_COINSBUCKS_DESCRIPTION_TEXT = "ui.starterpack.coinsbucks.item.description";

        private const String SHOP_ITEM_IMAGE_COIN = "ui.popup.shop.item.currency.img.coin";
        private const String SHOP_ITEM_IMAGE_MONEY = "ui.popup.shop.item.currency.img.money";

        /// <summary>
        /// Number of hours added to the current UTC time when NextPlayerRewardedState sets the
        /// rewarded-video deadline.
        /// </summary>
        private const int RewardedVideoCoolDown = 8;

        /// <summary>
        /// Maps the stored per-world RewardedState index to a state: 0 Lowest, 1 Mid, 2 and 3 both
        /// Highest, 4 CoolDown. NextPlayerRewardedState stops advancing at index 4, so the index
        /// stays within the five entries as long as it only changes through these methods.
        /// </summary>
        private readonly PlayerRewardedVideoState[] _rewardedVideoStates =
        {
            PlayerRewardedVideoState.Lowest,
            PlayerRewardedVideoState.Mid,
            PlayerRewardedVideoState.Highest,
            PlayerRewardedVideoState.Highest,
            PlayerRewardedVideoState.CoolDown
        };

        private List<String> _storeItems;
        
        private DataProvider _dataProvider;
        
        private GameConfig gameConfig;
        private Sprite      background1;
        private Sprite      background2;

        /// <summary>
        /// Private, so Instance is the only way this class constructs the context. The order City,
        /// Mayor, Starter matters because IterateLoopCountFunc picks a pack by position in this
        /// list.
        /// </summary>
        private GameDataContext(string id) : base(id)
        {
            AvailablePacks = new List<PackState>() { PackState.City, PackState.Mayor, PackState.Starter};
        }

        /// <summary>
        /// The service is looked up once and cached; a null result is looked up again on the next
        /// access.
        /// </summary>
        private DataProvider DataProvider
        {
            get
            {
                if (_dataProvider == null)
                {
                    _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
                }

                return _dataProvider;
            }
        }

        /// <summary>
        /// Ids of the store items published by the last UpdateShopNotification call, which compares
        /// each new list against them; created empty on first access.
        /// </summary>
        public List<String> StoreItems
        {
            get { return _storeItems ?? (_storeItems = new List<string>()); }
        }

        /// <summary>
        /// GameConfig will be loaded on access
        /// </summary>
        private GameConfig GameConfig
        {
            get
            {
                // Cached after the first non-null load, so the config file is read at most once
                // while it returns data.
                if (gameConfig == null)
                {
                    gameConfig = DataProvider.GetSingleData<GameConfig>("Data/gameConfig");
                }

                return gameConfig;
            }
        }

        private static GameDataContext _gameDataContext;

        /// <summary>
        /// Created on first access with the context id "gamedata" and reused afterwards;
        /// GameDataContext and IterateLoopCountFunc reach the shared state through this single
        /// object.
        /// </summary>
        public static GameDataContext Instance
        {
            get { return _gameDataContext ?? (_gameDataContext = new GameDataContext("gamedata")); }
        }
        
        /// <summary>
        /// Does nothing when the pack was already removed, so repeated calls during starter-pack
        /// updates are harmless.
        /// </summary>
        public void RemovePack(PackState pack)
        {
            if (AvailablePacks.Contains(pack))
            {
                AvailablePacks.Remove(pack);
            }
        }
        
        /// <summary>
        /// Packs still in the starter-pack rotation. Entries are only removed here, so the list
        /// only shrinks until the context is recreated.
        /// </summary>
        public readonly List<PackState> AvailablePacks;

        /// <summary>
        /// Coin total shown by the next PlayBonusAnimation, which reads it and then sets it back to
        /// zero.
        /// </summary>
        private double _totalEarned;
        
        /// <summary>
        /// Last value returned by IterateLoopCountFunc, the numeric PackState of the current pack
        /// in the rotation.
        /// </summary>
        public int IterateLoopCount;

        /// <summary>
        /// Each call adds one more handler to the event, so calling it twice makes OnTimeUpdate run
        /// twice per tick.
        /// </summary>
        public void ListenUpdateEvent()
        {
            CityMergeServices.GetStackableService().OnTimeUpdate += OnTimeUpdate;
        }

        /// <summary>
        /// Receives the remaining double-production time in seconds for one world and refreshes
        /// that world's timer text, fill and colour.
        /// </summary>
        private void OnTimeUpdate(int remainingTime, WorldArea.WorldType worldType)
        {
            UpdateRemainingTimeContext(remainingTime, worldType);
        }

        /// <summary>
        /// Fills all four mystery-box popup values in one call so the popup never mixes values from
        /// two different boxes.
        /// </summary>
        public void SetMysteryBoxPanel(Sprite sprite, String buildingName, String price, String title)
        {
            SetValue(MYSTERY_BOX_BUILDING_IMAGE, sprite);
            SetValue(MYSTERY_BOX_BUILDING_NAME, buildingName);
            SetValue(MYSTERY_BOX_RESPIN_PRICE, price);
            SetValue(MYSTERY_BOX_OPEN_TITLE, title);
        }

        public void SetDropIncreaseCost(String formattedCost)
        {
            SetValue(DROP_INCREASE_COST, formattedCost);
        }

        public void SetShopNotification(bool active)
        {
            SetValue(SHOP_NOTIFICATION, active);
        }

        /// <summary>
        /// At max level the bar is shown full and the text reads "max". Otherwise the bar holds the
        /// fraction of the way between the current and next level thresholds.
        /// </summary>
        public void SetCurrPlayerExperience(int exp, WorldArea.WorldType worldType)
        {
            if (!DataProvider.HasReachedMaxLevel(worldType))
            {
                int currentLevel = DataProvider.GetPlayerLevel(worldType);
                int nextLevelXP = DataProvider.GetExperienceRequired(currentLevel + 1, worldType);
                int levelXP = DataProvider.GetExperienceRequired(currentLevel, worldType);
                // Float division avoids integer truncation. Example: levelXP 100, nextLevelXP 300,
                // exp 150 gives (150-100)/(300-100) = 0.25, and the text below becomes "50/200".
                float highlightAmount = ((float) exp - (float) levelXP) / ((float) nextLevelXP - (float) levelXP);
                SetValue(PLAYER_EXP_UI_KEY, highlightAmount, worldType);
                // The value stored is one higher than the level reported by the data provider; the
                // max-level branch uses the same offset.
                SetValue(PLAYER_LEVEL_UI_KEY, currentLevel + 1, worldType);


                // Level changes can change whether the shop and remove-ads buttons appear, so both
                // are refreshed on every non-max experience update.
                UpdateShopButton();
                UpdateRemoveAdsButton();
                SetValue(PLAYER_EXP_TEXT_UI_KEY, string.Format("{0:F0}/{1:F0}", exp - levelXP, nextLevelXP - levelXP),
                    worldType);
            }
            else
            {
                // Full bar (1) at max level, since no next threshold exists to divide by.
                SetValue(PLAYER_EXP_UI_KEY, 1, worldType);
                SetValue(PLAYER_LEVEL_UI_KEY, DataProvider.GetPlayerLevel(worldType) + 1, worldType);
                SetValue(PLAYER_EXP_TEXT_UI_KEY, "max", worldType);
            }
        }

        /// <summary>
        /// Last gold-per-second value per world, indexed by (int)WorldType and written by
        /// SetGoldPerSec, so a WorldType cast must fall within 0 to 2.
        /// </summary>
        private double[] currGoldPerSecond = new double[3];
        private bool[] doubleGoldEnable = new bool[3];

        /// <summary>
        /// Returns the value stored by the last SetGoldPerSec for that world, or 0 if none has been
        /// set yet.
        /// </summary>
        public double GetCurrentGoldPerSecond(WorldType worldType)
        {
            return currGoldPerSecond[(int)worldType];
        }

        public double GetNoGoldPerSecond(WorldType worldType)
        {
            float currRemainingTime = CityMergeServices.GetStackableService().RemainingTime[(int)worldType];
			
            // While double-production time remains for this world, the stored rate is treated as
            // doubled and is halved here. Example: stored 40 with 120 seconds left returns 20.
            if (currRemainingTime > 0)
            {
                return currGoldPerSecond[(int)worldType] / 2.0;
            }
            
            // With no time left the stored rate is the base rate.
            return currGoldPerSecond[(int)worldType];

        }

        /// <summary>
        /// Stores the raw rate and then publishes a coloured, suffix-formatted text plus a matching
        /// "/sec" tag for the given world.
        /// </summary>
        public void SetGoldPerSec(double goldpersec, WorldType worldType)
        {
            double formattedValue = goldpersec;
            // The unformatted rate is kept before formatting, so GetCurrentGoldPerSecond and the
            // starter-pack popup work with the real number.
            currGoldPerSecond[(int)worldType] = goldpersec;
			// GetFormattedValue returns the suffix and writes the number to display into
			// formattedValue by reference.
			string suffix = Utils.GetFormattedValue(goldpersec, ref formattedValue);
			string format = formattedValue < 1000.0 ? "{0}{1}" : "{0:F2}{1}";
			// Green text while gold production is enabled for this world in the stackable service,
			// white otherwise; the same colour goes on the amount and on the "/sec" tag.
			var hexColour = CityMergeServices.GetStackableService().EnableGoldProduction[(int)worldType] == false ? 
				"#ffffff" : "#03ca2e";
			var amountText = string.Format("<color={0}>{1}</color>",
				hexColour, string.Format(format, formattedValue.ToString("#.##"), suffix));

            SetValue(GOLD_PER_SEC, amountText, worldType);
            SetValue(GOLD_PER_SEC_TAG, string.Format("<color={0}>/sec</color>", hexColour), worldType);
		}

        /// <summary>
        /// Formats the amount with the suffix from GetFormattedValue and writes it to the per-world
        /// soft-currency key.
        /// </summary>
        public void SetCurrPlayerSoftCurrency(double currency, WorldType worldType)
        {
            double formattedValue = currency;
            string suffix = Utils.GetFormattedValue(currency, ref formattedValue);

            // The "#.##" format prints nothing for zero, so a zero value is written out as "0"
            // explicitly. Example: 0 becomes "0" plus the suffix, while 12.5 becomes "12.5" plus
            // the suffix.
            SetValue(PLAYER_SOFT_CURR_KEY, (formattedValue != 0
                       ? formattedValue.ToString("#.##")
                       : 0.ToString()) + suffix, worldType);
        }

        /// <summary>
        /// Same formatting as the soft-currency display, written to one key with no world.
        /// </summary>
        public void SetCurrPlayerHardCurrency(double amount)
        {
            double formattedValue = amount;
            string suffix = Utils.GetFormattedValue(amount, ref formattedValue);

            SetValue(PLAYER_HARD_CURR_KEY, (formattedValue != 0
                       ? formattedValue.ToString("#.##")
                       : 0.ToString()) + suffix);
        }

        /// <summary>
        /// Reads the stored currency of the given world from the cached player data through the
        /// _dataProvider field.
        /// </summary>
        public double GetCurrPlayerSoftCurrency(WorldType worldType)
        {
            return _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[(int)worldType].Currency;
        }

        /// <summary>
        /// Only the displayed value changes here: the stored amount plus the given amount is
        /// formatted and shown, and the stored Currency itself is not modified by this method.
        /// </summary>
        public void AddSoftCurrency(double amount, WorldType worldType)
        {
            double currentCurrency = GetCurrPlayerSoftCurrency(worldType);
            currentCurrency += amount;
            SetCurrPlayerSoftCurrency(currentCurrency, worldType);
        }

        public void SetSFXEnabled(bool enabled)
        {
            SetValue("game.sfx", enabled);
        }

        public void SetBGEnabled(bool enabled)
        {
            SetValue("game.bg", enabled);
        }

        public void SetWinterChestBonusButton(bool value)
        {
            SetValue(UI_WINTER_CHEST_BONUS_ACTIVE, value);
        }

        /// <summary>
        /// Publishes progress as a fraction; a maxWaitTime of 0 makes the float division give
        /// infinity or NaN rather than throw.
        /// </summary>
        public void SetSpawnCrateTimeNormalised(float currTime, float maxWaitTime)
        {
            SetValue("spawn.cratetime", currTime / maxWaitTime);
        }

        /// <summary>
        /// Orange by default and green while faster crates are active. The displayed time is
        /// rounded up to whole seconds, or to the nearest half second when the 4x drop increase
        /// applies.
        /// </summary>
        public void SetSpawnCrateTime(float currTime, bool fasterCratesActive)
        {
            String hexColour = "#E58228FF";
            if (fasterCratesActive)
            {
                hexColour = "#38B269FF";
            }

            // Outside the second world, owning the 4x drop increase alone is enough for
            // half-second display; in the second world faster crates must also be active.
            if (World.ActiveWorld != WorldType.Second)
            {
                if (_dataProvider != null && _dataProvider.HasPurchasedDropIncrease4X())
                {
                    // Doubling, rounding and halving gives the nearest half second. Example: 3.3
                    // becomes 6.6, rounds to 7, and displays 3.5; a tie such as 3.25 becomes 6.5,
                    // rounds away from zero to 7, and displays 3.5.
                    currTime *= 2.0f;
                    currTime = (float)System.Math.Round(currTime,MidpointRounding.AwayFromZero);
                    currTime /= 2.0f;
                }
                else
                {
                    // Whole seconds, rounded up. Example: 3.3 displays 4.
                    currTime = Mathf.CeilToInt(currTime);
                }
            }
            else
            {
                if (_dataProvider != null && _dataProvider.HasPurchasedDropIncrease4X() && fasterCratesActive)
                {
                    currTime *= 2.0f;
                    currTime = (float)System.Math.Round(currTime,MidpointRounding.AwayFromZero);
                    currTime /= 2.0f;
                }
                else
                {
                    currTime = Mathf.CeilToInt(currTime);
                }
            }
            // The "#.#" format shows at most one decimal, so 3.5 prints "3.5" and 4 prints "4".
            String finalText = string.Format("<color={0}>{1:#.#}</color>", hexColour, currTime);
            
            SetValue("spawn.crateTimer", finalText);
        }

        public void SetHasHitMaxCrates(bool maxCrates)
        {
            SetValue("maxCrates", maxCrates);
        }
        
        public void UpdateAllShopDataForAllBuildingTypes()
        {
            // Covers BuildingType values 0 to 5, cast from the loop index.
            for (int i = 0; i < 6; i++)
            {
                UpdateAllShopDataForBuildingType((BuildingType)i);
            }
        }
        
        /// <summary>
        /// The list is loaded first so the cost and state keys written next refer to the entries it
        /// created.
        /// </summary>
        public void UpdateAllShopDataForBuildingType(BuildingType type)
        {
            UpdateShopBuildingList(type);
            UpdateBuildingCostsForShop(type);
            SetItemsAvailableInShop(type);
        }

        public void SetShopItemList(String list)
        {
            GGLogger.GetLogWriter("Global").Info("Updating shop list with list: " + list);
            SetValue(SHOP_ITEM_LIST_KEY, list);
        }

        /// <summary>
        /// Loads every purchasable building of the type under SHOP_BUILDING_LIST_KEY, then
        /// publishes a comma-separated path list that leaves out the lowest entries according to
        /// the player's crate tier.
        /// </summary>
        public void UpdateShopBuildingList(BuildingType type)
        {
            List<BuildingVO> availableVOs = DataProvider.GetAllPurchasableBuildingsOfType(type);

            // With no buildings the context entries are not reloaded, but the loop below still
            // publishes an empty path list.
            if (availableVOs.Count > 0)
            {
                var contextItems = availableVOs.ConvertAll(item => (object) item);
                
                    LoadObjectsIntoContext(SHOP_BUILDING_LIST_KEY, contextItems.ToArray());
            }

            BetterCrateType betterCrateType = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType;
            String myList = String.Empty;

            for(int i=0; i<availableVOs.Count; i++)
            {
                // Higher crate tiers hide more of the first buildings: TierThree hides 1, TierFour
                // 2, TierFive 3, TierSix 4, TierSeven 5. Example: four buildings at TierFour
                // publish "shop.building_item.2,shop.building_item.3". The original indices are
                // kept so the paths match the loaded entries.
                if (betterCrateType == BetterCrateType.TierThree && i < 1)
                    continue;
                
                if (betterCrateType == BetterCrateType.TierFour && i < 2)
                    continue;

                if (betterCrateType == BetterCrateType.TierFive && i < 3)
                    continue;

                if (betterCrateType == BetterCrateType.TierSix && i < 4)
                    continue;

                if (betterCrateType == BetterCrateType.TierSeven  && i < 5)
                    continue;
                
                myList += "shop.building_item." + i;
                // A comma follows every entry except the last index, so the list never ends with a
                // trailing comma.
                if (i < availableVOs.Count - 1)
                {
                    myList += ",";
                }
            }
            
            SetShopItemList(myList);
        }

        /// <summary>
        /// Writes a formatted cost under each loaded building entry, such as
        /// "shop.building_item.0.shopCost".
        /// </summary>
        public void UpdateBuildingCostsForShop(BuildingType type)
        {
            List<BuildingVO> purchasables = DataProvider.GetAllPurchasableBuildingsOfType(type);

            if (purchasables.Count > 0)
            {
                // The index advances for every building, including those skipped for having no
                // cost, so keys stay aligned with the positions used by LoadObjectsIntoContext.
                var index = 0;
                foreach (var building in purchasables)
                {
                    float cost = DataProvider.GetPurchaseCostOfBuildingId(building.id);
                    // A cost of zero or less writes nothing, so any earlier cost text for that
                    // entry stays in place.
                    if (cost > 0)
                    {
                        string suffix = string.Empty;
                        double value = cost;
                        suffix = Utils.GetFormattedValue(cost, ref value);

                        SetValue(SHOP_BUILDING_LIST_KEY + "." + index.ToString() + ".shopCost", value.ToString("#.##")+ suffix);
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Sets each building entry's state and returns how many buildings are both unlocked and
        /// purchasable, counted whether or not the player can afford them.
        /// </summary>
        public int SetItemsAvailableInShop(BuildingType type)
        {
            var chosenBuildings = new List<GGTuple<int, BuildingVO>>();
            
            List<BuildingVO> purchasables = DataProvider.GetAllPurchasableBuildingsOfType(type);

            for (var i = 0; i < purchasables.Count; i++)
            {
                var building = purchasables[i];

                float cost = DataProvider.GetPurchaseCostOfBuildingId(building.id);

                // Purchase condition met, positive cost and unlocked are all required; failing any
                // one of them marks the entry "locked".
                if (DataProvider.HasMetPurchaseConditionForBuildingId(building.id) && cost > 0 && DataProvider.IsBuildingUnlocked(building.id))
                {
                    // Affordability is checked against the active world's soft currency, not a
                    // world tied to the building type.
                    SetValue(SHOP_BUILDING_LIST_KEY + "." + i + ".state", cost > DataProvider.GetPlayerSoftCurrency(World.ActiveWorld)
                        ? "unlockedNotPurchasable"
                        : "purchasable");
					chosenBuildings.Add(new GGTuple<int, BuildingVO>(i, building));
                }
                else
                {
                    SetValue(SHOP_BUILDING_LIST_KEY + "." + i + ".state", "locked");
                }
            }
            // Runs after every state is written so it can replace one "unlockedRewardedVideo"
            // state on top of them.
            UnlockRewardedVideos(chosenBuildings);

            return chosenBuildings.Count;
        }

		/// <summary>
		/// Same availability test as SetItemsAvailableInShop, but for an explicit world, without
		/// touching context values; returns the matching buildings in data-provider order.
		/// </summary>
		public List<BuildingVO> GetPurchasableBuildings(BuildingType type, WorldType worldType)
		{
			List<BuildingVO> availableBuilding = new List<BuildingVO>();
			List<BuildingVO> purchasables = DataProvider.GetAllPurchasableBuildingsOfType(type, worldType);

			foreach (BuildingVO building in purchasables)
			{
				float cost = DataProvider.GetPurchaseCostOfBuildingId(building.id);

				if (DataProvider.HasMetPurchaseConditionForBuildingId(building.id) && cost > 0 
				    && DataProvider.IsBuildingUnlocked(building.id))
				{
				    availableBuilding.Add(building);
				}
			}
			
			return availableBuilding;
		}

        /// <summary>
        /// Marks one of the available buildings as unlockable by rewarded video, choosing it from
        /// the player's current rewarded state.
        /// </summary>
        void UnlockRewardedVideos(List<GGTuple<int, BuildingVO>> choosenBuildings)
        {
            // Nothing is offered unless more than two buildings are available.
            if (choosenBuildings.Count > 2)
            {       
                PlayerRewardedVideoState curState = CheckAndGetPlayerRewardedState();

                // While in cooldown no building is offered; CheckAndGetPlayerRewardedState leaves
                // cooldown only after the stored deadline has passed.
                if (curState == PlayerRewardedVideoState.CoolDown)
                    return;

                if (choosenBuildings.Count > 0)
                {
                    int numChoosenBuildings = choosenBuildings.Count;
                    // Higher states pick an earlier building in the list. Example: five buildings
                    // and a state with numeric value n choose position 5 - n - 1; a negative
                    // result is clamped to the first building.
                    int numInvisibleRewardedVideoBuidings = numChoosenBuildings - (int) curState - 1;
                    if (numInvisibleRewardedVideoBuidings < 0)
                        numInvisibleRewardedVideoBuidings = 0;
                    // Item1 holds the building's index in the full shop list, so the state key
                    // matches the entry written earlier.
                    int index = choosenBuildings[numInvisibleRewardedVideoBuidings].Item1;
                    SetValue(SHOP_BUILDING_LIST_KEY + "." + index + ".state", "unlockedRewardedVideo");
                }
            }
        }

        /// <summary>
        /// Returns the rewarded state for the active world, first resetting it to index 0 in the
        /// player data when the stored deadline is not in the future.
        /// </summary>
        PlayerRewardedVideoState CheckAndGetPlayerRewardedState()
        {
            PlayerData playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // The stored index selects an entry of _rewardedVideoStates, so it must stay between 0
            // and 4.
            int currState = playerData.NewWorldData[(int) World.ActiveWorld].RewardedState;
            var playerRewardedVed = _rewardedVideoStates[currState];
            DateTime curTime = DateTime.UtcNow;
            long endTimeTick = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[(int) World.ActiveWorld].RewardedVideoTime;
            // RewardedVideoTime is stored as DateTime ticks; a value of 0 is a time far in the
            // past, so it always triggers the reset below.
            DateTime endTime = new DateTime(endTimeTick);
            TimeSpan timeSpan = endTime.Subtract(curTime);
            // Once the deadline has passed, progress restarts from the lowest state, and the reset
            // is written to the cached player data.
            if (timeSpan.TotalSeconds <= 0)
            {
                playerRewardedVed = _rewardedVideoStates[0];
                currState = 0;
                playerData.NewWorldData[(int) World.ActiveWorld].RewardedState = currState;
            }
            
            return playerRewardedVed;
        }

        /// <summary>
        /// Returns the raw stored index for the active world, with no deadline check or reset.
        /// </summary>
        int GetPlayerRewardedState()
        {
            PlayerData playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            return playerData.NewWorldData[(int) World.ActiveWorld].RewardedState;
        }

        /// <summary>
        /// Moves the active world's rewarded state one step forward unless it is already in
        /// cooldown, then sets the deadline eight hours ahead. Example: index 3 (Highest) becomes 4
        /// (CoolDown).
        /// </summary>
        public void NextPlayerRewardedState()
        {
            int currState = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[(int)World.ActiveWorld].RewardedState;
            var playerRewardedVed = _rewardedVideoStates[currState];

            // Stopping at CoolDown keeps the index within _rewardedVideoStates;
            // CheckAndGetPlayerRewardedState is the only place it goes back down.
            if (playerRewardedVed != PlayerRewardedVideoState.CoolDown)
            {
                currState++;
                DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[(int)World.ActiveWorld].RewardedState = currState;
            }
          
            // Every call resets the deadline, even when the state is already in cooldown.
            DateTime curTime = DateTime.UtcNow;
            curTime = curTime.AddHours(RewardedVideoCoolDown);
            DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[(int)World.ActiveWorld].RewardedVideoTime = curTime.Ticks;
        }

        public void UpdateMisteryBoxReplenishTime(String text)
        {
            SetValue(MYSTERY_BOX_REPLENISH_TIME, text);
        }

        /// <summary>
        /// Sets "shop.has" followed by the type name to true once it finds an affordable, unlocked
        /// building with a positive cost. This method never sets the flag to false.
        /// </summary>
        public void RefreshShopTabState(BuildingType type)
        {
            List<BuildingVO> purchasables = DataProvider.GetAllPurchasableBuildingsOfType(type);

            if (purchasables.Count > 0)
            {
                var index = 0;
                foreach (var building in purchasables)
                {
                    float cost = DataProvider.GetPurchaseCostOfBuildingId(building.id);

                    if (cost > 0 && cost <= DataProvider.GetPlayerSoftCurrency(World.ActiveWorld) && DataProvider.IsBuildingUnlocked(building.id))
                    {
                        SetValue("shop.has" + type, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the objects under rootPath and returns their paths joined by commas. Example:
        /// three objects under "store.currency_item" give
        /// "store.currency_item.0,store.currency_item.1,store.currency_item.2".
        /// </summary>
        public String LoadObjectListIntoContext(List<object> objects, string rootPath)
        {
            // An empty list loads nothing and returns an empty string, which callers can test
            // before publishing.
            if (objects.Count <= 0)
                return String.Empty;
            
            LoadObjectsIntoContext(rootPath, objects.ToArray());
            
            String myList = String.Empty;
            for (int i = 0; i < objects.Count; i++)
            {
                myList += rootPath + "." + i;
                if (i < objects.Count - 1)
                {
                    myList += ",";
                }
            }

            return myList;
        }

        public void SetLocalNotificationsEnabled(bool enabled)
        {
            SetValue(PLAYER_LOCAL_NOTIFICATIONS_KEY, enabled);
        }

        /// <summary>
        /// Builds the currency store: takes the items flagged for the store, updates their purchase
        /// flags, removes the ones that should not be offered yet, loads what remains into the
        /// context, and then updates the shop notification and the background variant.
        /// </summary>
        public void UpdateCurrencyStoreList()
        {
            var storeData = DataProvider.GetSingleData<StoreData>("Data/shop_data");
            // FindAll returns a new list, so the removals below do not change storeData.root; the
            // item objects themselves are shared, so the flag changes below do stick.
            var items = storeData.root.FindAll(o => o.includeInStore);
            var playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");

            UpdateRemoveAdsText();

            foreach (var itemData in items)
            {
                // amountFormatted is reset from amount on every rebuild, so a display value from
                // an earlier pass does not carry over.
                itemData.amountFormatted = itemData.amount;
                switch (itemData.id)
                {
                    case "mergegems_permanent_crate_2x":
                        itemData.isPurchased = DataProvider.HasPurchasedDropIncrease();
                        break;
                    case "mergegems_permanent_crate_4x":
                        itemData.isPurchased = DataProvider.HasPurchasedDropIncrease4X();
                        break;
                    case "mergegems_permanent_mystery_chance":
                        itemData.isPurchased = DataProvider.HasPurchasedMoreMystery();
                        break;
                    case "mergegems_permanent_mystery_chance_tier2":
                        itemData.isPurchased = DataProvider.HasPurchasedMoreMystery75();
                        break;
                    case "mergegems_permanent_crate_tier2":
                        // Crate tier items count as purchased once the player's crate type has
                        // reached the matching tier, so earlier tiers also read as purchased.
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierThree;
                        break;
                    case "mergegems_permanent_crate_tier3":
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierFour;
                        break;
                    case "mergegems_permanent_crate_tier4":
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierFive;
                        break;
                    case "mergegems_permanent_crate_tier5":
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierSix;
                        break;
                    case "mergegems_permanent_crate_tier6":
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierSeven;
                        break;
                    case "mergegems_permanent_crate_tier7":
                        itemData.isPurchased = playerData.BetterCrateType >= BetterCrateType.TierEight;
                        break;
                }

                // States are written by position in the filtered list before the removals below;
                // LoadObjectListIntoContext later reloads the remaining items at new positions.
                string statePath = CURRENCY_STORE_ITEM_LIST_KEY + "." + items.IndexOf(itemData) +
                                   ".state";
                SetValue(statePath, "notPurchased");
            }

            // Store gating uses the first world's level for every world.
            int playerLevel = _dataProvider.GetRealPlayerLevel(WorldType.First);
            // Iterating backwards lets RemoveAt drop an item without shifting the items still to
            // be visited.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                var itemData = items[i];

                if (itemData.id == "mergegems_permanent_mystery_chance")
                {
                    // The first mystery-chance upgrade is offered only until it is bought, and
                    // only from level 7.
                    if (_dataProvider.HasPurchasedMoreMystery() || playerLevel < 7)
                    {
                        items.RemoveAt(i);
                    }
                    continue;
                }
                else if (itemData.id == "mergegems_permanent_mystery_chance_tier2")
                {
                    // remove the second mystery box drop increase
                    if(!_dataProvider.HasPurchasedMoreMystery() || _dataProvider.HasPurchasedMoreMystery75() || playerLevel < 7)
                    {
                        items.RemoveAt(i);
                    }
                    continue;
                }
                else if (itemData.id == "mergegems_permanent_crate_2x")
                {
                    // remove the 2x crate drop increase
                    if (_dataProvider.HasPurchasedDropIncrease() || playerLevel < World.SunsetWorldActivationLevel)
                    {
                        items.RemoveAt(i);
                    }
                    continue;
                }
                else if (itemData.id == "mergegems_permanent_crate_4x")
                {
                    // remove the 4x crate drop increase
                    if (!_dataProvider.HasPurchasedDropIncrease() || _dataProvider.HasPurchasedDropIncrease4X() || playerLevel < World.SunsetWorldActivationLevel)
                    {
                        items.RemoveAt(i);
                    }
                    continue;
                }
                else if (itemData.id.StartsWith("mergegems_permanent_crate_tier"))
                {
                    int playerCrateType = (int)playerData.BetterCrateType;
                    // Only the last character of the id is read as the tier digit. Example:
                    // "mergegems_permanent_crate_tier4" gives 4 - 1 = 3, which is kept only when
                    // the numeric crate type is 2, so at most one tier item remains: the next one
                    // to buy.
                    string starId = itemData.id.Substring(itemData.id.Length - 1, 1);
                    int startIdInt = int.Parse(starId) - 1;
                    if (startIdInt-playerCrateType!=1)
                    {
                        items.RemoveAt(i);
                    }
                    continue;
				}
            }


            // The items go in as plain objects; itemsList is empty when every item was removed.
            var itemsList = LoadObjectListIntoContext(items.ConvertAll(
                item => (object) item), CURRENCY_STORE_ITEM_LIST_KEY);

            // A change in the shop button's visibility forces the new-item notification on.
            var forceShopNotification = UpdateShopButton();

            UpdateShopNotification(items, forceShopNotification);

            // Picks a background variant by item count; 0 or more than 5 items fall back to
            // "onecurrency".
            switch (items.Count)
            {
                case 3:
                    SetShopBackground("threecurrency");
                    break;
                case 2:
                    SetShopBackground("twocurrency");
                    break;
                case 1:
                    SetShopBackground("onecurrency");
                    break;
                case 4:
                    SetShopBackground("fourcurrency");
                    break;
                case 5:
                    SetShopBackground("fivecurrency");
                    break;
                default:
                    SetShopBackground("onecurrency");
                    break;
            }
            
            // An empty path list is not published, so the previous list value stays in the
            // context.
            if (itemsList.Any())
            {
                SetValue(CURRENCY_STORE_LIST_KEY, itemsList);
            }
        }

        /// <summary>
        /// Decides whether the shop button shows, writes the flag, and returns true when the value
        /// differs from the previous context value.
        /// </summary>
        public bool UpdateShopButton()
        {
            var shopButtonActive = true;
            BetterCrateType playerCrateType =
                _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").BetterCrateType;
            var level = _dataProvider.GetRealPlayerLevel(WorldType.First);

            // The shop stays hidden below level 5 on the first world.
            if (level < 5)
            {
                shopButtonActive = false;
            }
            else
            {
                // Below the top crate tier there is always a crate upgrade to sell, so the button
                // shows.
                shopButtonActive = playerCrateType != BetterCrateType.TierSeven;

                if (shopButtonActive == false)
                {
                    // At the top crate tier the button stays visible from level 7 while the second
                    // mystery upgrade is unbought, then from level 8 while the 4x drop upgrade is
                    // unbought.
                    if (level >= 7)
                    {
                        shopButtonActive = !_dataProvider.HasPurchasedMoreMystery75();
                    }

                    if (shopButtonActive == false && level >= 8)
                    {
                        shopButtonActive = !_dataProvider.HasPurchasedDropIncrease4X();
                    }
                }
            }

            // The old value is read before the write so the return value can report a change.
            var oldActive = GetValue<bool>(UI_INGAME_SHOPBUTTON_ACTIVE);

            SetValue(UI_INGAME_SHOPBUTTON_ACTIVE, shopButtonActive);
            
            return shopButtonActive != oldActive;
        }

        /// <summary>
        /// The remove-ads prompt shows only below level 5, without remove-ads, and when the "Shop"
        /// bool in the data store is true; the bool defaults to false when missing.
        /// </summary>
        public void UpdateRemoveAdsButton()
        {
            var showRemoveAdsText = false;
            var dataStore = ServiceLocator.Instance.GetService<IDataStore>();

            if (_dataProvider.GetRealPlayerLevel(WorldType.First) < 5 && !_dataProvider.IsRemoveAds() 
                                                                        && dataStore.GetBool("Shop", false))
            {
                showRemoveAdsText = true;
            }

            SetValue(UI_INGAME_REMOVEADS_ACTIVE, showRemoveAdsText);
        }

        /// <summary>
        /// Decides whether the starter-pack button shows. Along the way it may advance the
        /// starter-pack controller and remove packs from AvailablePacks, so each call can change
        /// state beyond the flag it writes.
        /// </summary>
        public void UpdateStarterpackButtonActive()
        {
            var playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            
            // The button starts visible only in the LastChance or StarterPack state; the checks
            // below can only hide it.
            var showStarterPack = playerData.StarterPackData.State==StarterPackState.LastChance || playerData.StarterPackData.State==StarterPackState.StarterPack;

            Debug.Log("UpdateStarterpackButtonActive "+playerData.StarterPackData.LoopCount+" "+playerData.StarterPackData.State);
            
            // From crate TierThree on, the Starter pack leaves the rotation; before that, the
            // current pack may end the offer and advance the controller.
            if (showStarterPack && playerData.BetterCrateType >= BetterCrateType.TierThree)
            {
                if (AvailablePacks.Any())
                {
                    // Both branches below hide the button and advance the controller, except when
                    // the loop count is positive, the current pack's value is not 2 and the state
                    // is not StarterPack.
                    if (playerData.StarterPackData.LoopCount > 0)
                    {
                        // Evaluated before RemovePack below, so the index uses the list as it was
                        // before the Starter pack was removed.
                        IterateLoopCount = IterateLoopCountFunc();

                        if (IterateLoopCount == 2 || playerData.StarterPackData.State==StarterPackState.StarterPack)
                        {
                            showStarterPack = false;
                            StarterPackController.Instance.NextState();
                        }
                    }
                    else
                    {
                        // A loop count of 0 means no rotation has started, so the controller
                        // advances without showing the button.
                        showStarterPack = false;
                        StarterPackController.Instance.NextState();
                    }
                }

                RemovePack(PackState.Starter);

                // Marks the rotation as started, so later calls take the positive-loop-count path.
                if (playerData.StarterPackData.LoopCount==0)
                {
                    playerData.StarterPackData.LoopCount = 1;
                }
            }

            // With every pack removed there is nothing to offer.
            if (AvailablePacks.Any() == false)
            {
                showStarterPack = false;
            }
            else
            {
                // Owning the 4x drop upgrade retires the City pack; if the current pack value is 0
                // during LastChance, the offer is hidden and the controller advances first.
                if (showStarterPack && DataProvider.HasPurchasedDropIncrease4X())
                {
                    if (AvailablePacks.Any())
                    {
                        IterateLoopCount = IterateLoopCountFunc();
                        if (IterateLoopCount == 0 && playerData.StarterPackData.State==StarterPackState.LastChance)
                        {
                            showStarterPack = false;
                            StarterPackController.Instance.NextState();
                        }
                    }
                    // Removal happens even when the checks above leave the button visible.
                    RemovePack(PackState.City);
                }

                // Owning the second mystery upgrade retires the Mayor pack, with the same check as
                // above using pack value 1. The visibility condition means this is skipped if the
                // previous step already hid the button.
                if (showStarterPack && DataProvider.HasPurchasedMoreMystery75())
                {
                    if (AvailablePacks.Any())
                    {
                        IterateLoopCount = IterateLoopCountFunc();
                        if (IterateLoopCount == 1 && playerData.StarterPackData.State==StarterPackState.LastChance)
                        {
                            showStarterPack = false;
                            StarterPackController.Instance.NextState();
                        }
                    }
                    RemovePack(PackState.Mayor);
                }

                // The removals above may have emptied the list, so it is checked again.
                if (AvailablePacks.Any() == false)
                {
                    showStarterPack = false;
                }
            }

            Debug.Log("UpdateStarterpackButtonActive "+showStarterPack);
            
            // The image state is set and the tracking event is sent only when the button ends up
            // visible; the flag itself is written in every case.
            if (showStarterPack)
            {
                SetStarterpackButtonImageState();

                OffersGameTracker.SendEvent("visible");
            }

            SetValue(UI_STARTERPACK_BUTTON_ACTIVE, showStarterPack);
        }

        /// <summary>
        /// Counts buildings that are unlocked and whose purchase condition is met, without the
        /// positive-cost check used by GetPurchasableBuildings.
        /// </summary>
        public int GetAvailableBuildingsCount(BuildingType type, WorldType worldType)
        {
            int count = 0;

            List<BuildingVO> purchasables = DataProvider.GetAllPurchasableBuildingsOfType(type, worldType);

            foreach (BuildingVO building in purchasables.Where(building =>
                DataProvider.HasMetPurchaseConditionForBuildingId(building.id) &&
                DataProvider.IsBuildingUnlocked(building.id)))
            {
                count++;
            }

            return count;
        }

        public void UpdateMysteryBoxData()
        {
            MysteryBoxData mbData = DataProvider.GetMysteryBoxDataOfType(DataProvider.GIFT_BOX_SHOP_ID);

            // The whole box data object is loaded under "mysteryBox" before the lock state is
            // added under the same root.
            LoadObjectIntoContext("mysteryBox", mbData);

            // The mystery box stays locked up to level 4 in the active world and unlocks from
            // level 5.
            SetValue("mysteryBox.mysteryBoxLocked",
                DataProvider.GetRealPlayerLevel(World.ActiveWorld) <= 4 ? "mysteryBoxLocked" : "mysteryBoxUnlocked");
        }

		public void SetDiscroveredBuilding(Sprite sprite, String name)
		{
			SetValue(DISCOVERED_BUILDING_IMAGE_KEY, sprite);
			SetValue(DISCOVERED_BUILDING_TITLE_KEY, name);
		}

        public void SetNewWinterChestImage(WinterChestState state)
        {
            SetValue(DISCOVERED_WINTER_CHEST_IMG, state.ToString());
        }

		/// <summary>
		/// The image state defaults to "off", so callers that pass only text clear any image from a
		/// previous popup.
		/// </summary>
		public void SetInfoPopup(String title, String description, String imageState = "off")
		{
			SetValue(INFO_POPUP_TITLE_KEY, title);
            SetValue(INFO_POPUP_DESCRIPTION_KEY, description);
			SetValue(INFO_POPUP_TITLE_IMAGE_KEY, imageState);
		}

		public void SetAreaTransitionsPopup(String imageState)
		{
			SetValue(AREA_TRANSITIONS, imageState);
		}

        public void SetTownSwitchState(String state)
        {
            SetValue(UI_TOWNSWITCH_STATE, state);
        }

        public void SetWinterChestBonusSwitchState(String state)
        {
            SetValue(UI_WINTER_CHEST_BONUS_STATE, state);
        }
        
		public void SetDiamondPopupDescription(String description)
		{
			SetValue(INFO_DIAMOND_DESCRIPTION_KEY, description);
		}

		/// <summary>
		/// Fills every value of the accumulated-currency popup, including the state of its rewarded
		/// double-gain button, in one call.
		/// </summary>
		public void SetAccumulatedCurrencyPopup(String title, String description, String descriptonDouble, String amount, String buttonState)
		{
			SetValue(ACCUMULATED_CURRENCY_POPUP_TITLE_KEY, title);
			SetValue(ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_KEY, description);
			SetValue(ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_DOUBLE_KEY, descriptonDouble);
			SetValue(ACCUMULATED_CURRENCY_POPUP_DESCRIPTION_DOUBLE_AMOUNT_KEY, amount);
			SetValue(UI_REWARDED_DOUBLE_OFFLINE_GAIN_REWARDED_BUTTON_STATE, buttonState);
		}

        /// <summary>
        /// Refreshes the countdown text, the fill fraction and the colour of one world's
        /// double-production timer from a time in seconds.
        /// </summary>
        public void UpdateRemainingTimeContext(int value, WorldType worldType)
        {
            // Green while time remains, the off colour once it reaches zero.
            UpdateDoubleGoldProductionColor(value>0, worldType);
            // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "01:02:05".
            // Hours are not wrapped, so 90000 shows "25:00:00".
            int seconds = value % 60;
            int minutes = (value / 60) % 60;
            int hours = value / 60 / 60;
            SetValue(DOUBLE_GOLD_PRODUCTION_TIME_TEXT, string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds), worldType);
            // Divided by 28800 (eight hours in seconds). Example: 14400 gives 0.5, and values
            // above 28800 give a fraction above 1.
            SetValue(DOUBLE_GOLD_PRODUCTION_TIME_FIll, value / 28800f, worldType);
        }

        public void UpdateEventTimerContainer(bool value)
        {
            SetValue(EVENT_REMAINING_TIME_ACTIVE, value);
        }

        public void UpdateDoubleGoldProductionActive(bool value, WorldType worldType)
        {
            SetValue(DOUBLE_GOLD_PRODUCTION_ACTIVE, value, worldType);
            // The colour is always reset to the off colour here; UpdateRemainingTimeContext sets
            // green again on the next tick with time left.
            UpdateDoubleGoldProductionColor(false, worldType);
            // Only the first and third worlds move a top bar here; the second world's top bar
            // follows the crate-timer rewarded button instead.
            if (worldType == WorldType.First)
            {
                UpdateTopBarPosition(value);
            }

            if (worldType == WorldType.Third)
            {
                UpdateWinterTopBarPosition(value);
            }
        }
        
        /// <summary>
        /// Shows or hides the sunset crate-timer rewarded button, resets its colour to the off
        /// colour, and moves the sunset top bar to match.
        /// </summary>
        public void UpdateCrateTimerRewardedActive(bool value)
        {
            SetValue(SUNSET_CRATE_TIMER_REWARDED_BUTTON_ACTIVE, value);
            UpdateSunsetCrateTimerColor(false);
            UpdateSunsetTopBarPosition(value);
        }
        
        /// <summary>
        /// Same as the sunset version, applied to the winter keys, and it moves the winter top bar.
        /// </summary>
        public void UpdateCrateTimerRewardedActiveWinter(bool value)
        {
            SetValue(WINTER_CRATE_TIMER_REWARDED_BUTTON_ACTIVE, value);
            UpdateWinterCrateTimerColor(false);
            UpdateWinterTopBarPosition(value);
        }

        /// <summary>
        /// Minutes are not wrapped into hours. Example: 125.7 seconds shows "02:05", and 3700 shows
        /// "61:40".
        /// </summary>
        public void UpdateCrateTimerRemaining(float value)
        {
            int seconds = (int)(value % 60);
            int minutes = (int)(value / 60);
            SetValue(SUNSET_CRATE_TIMER, string.Format("{0:00}:{1:00}", minutes, seconds));

        }
        
        public void UpdateStarterpackTimerRemaining(TimeSpan timeSpan)
        {
			// TotalHours is truncated, so whole days fold into the hour count. Example: 1 day 2
			// hours 3 minutes 4 seconds shows "26:03:04".
			SetValue(STARTERPACK_REMAINING_TIME, string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds));
        }
        
        public void UpdateWinterCrateTimerRemaining(float value)
        {
            // Same minute and second split as the sunset timer; 125.7 seconds shows "02:05".
            int seconds = (int)(value % 60);
            int minutes = (int)(value / 60);
            SetValue(WINTER_CRATE_TIMER, string.Format("{0:00}:{1:00}", minutes, seconds));
        }

        public void UpdateCrateTimerActive(bool value)
        {
            SetValue(SUNSET_CRATE_TIMER_ACTIVE, value);
            // The colour follows the active flag: green when active, the off colour when not.
            UpdateSunsetCrateTimerColor(value);
        }
        
        public void UpdateWinterCrateTimerActive(bool value)
        {
            SetValue(WINTER_CRATE_TIMER_ACTIVE, value);
            UpdateWinterCrateTimerColor(value);
        }

        /// <summary>
        /// Computes the slow and fast crate times shown in the faster-crates popup from the second
        /// world's configured spawn time.
        /// </summary>
        public void UpdateFasterCratesPopupSlowFastTexts()
        {
            float normalTime = DataProvider.GetSingleData<GameConfig>("Data/second_world_data").crateSpawnTime;
            if (_dataProvider.HasPurchasedDropIncrease())
            {
                // The 4x purchase halves the time again only when the 2x purchase is also owned.
                // Example: 20 becomes 10 with 2x and 5 with 4x.
                normalTime *= 0.5f;
                if (_dataProvider.HasPurchasedDropIncrease4X())
                {
                    normalTime *= 0.5f;
                }

                SetValue(SUNSET_FASTERCRATE_2XICON_ACTIVE, true);
            }
            else
            {
                SetValue(SUNSET_FASTERCRATE_2XICON_ACTIVE, false);
            }
            // The fast time is always half the normal time, so 5 gives 2.5.
            float fastTime = normalTime * 0.5f;
            
            SetValue(SUNSET_FASTERCRATE_SLOW_TIME, normalTime);
            SetValue(SUNSET_FASTERCRATE_FAST_TIME, fastTime);
        }

        /// <summary>
        /// True selects the green pair and false the dark red pair; each pair sets a main colour
        /// and a drop colour for the given world.
        /// </summary>
        public void UpdateDoubleGoldProductionColor(bool value, WorldType worldType)
        {
            Color32 colour = new Color32(3, 202, 46, 255);
            Color32 colourDrop = new Color32(0, 83, 17, 255);
            
            if(value==false)
            {
                colour = new Color32(144,29,68,255);
                colourDrop = new Color32(65, 8, 29, 255);
            }
            SetValue(DOUBLE_GOLD_PRODUCTION_COLOR, colour, worldType);
            SetValue(DOUBLE_GOLD_PRODUCTION_COLOR_DROP, colourDrop, worldType);
        }
        
        /// <summary>
        /// Same colour pairs as the double-production colour, written to the sunset crate-timer
        /// keys.
        /// </summary>
        public void UpdateSunsetCrateTimerColor(bool value)
        {
            Color32 colour = new Color32(3, 202, 46, 255);
            Color32 colourDrop = new Color32(0, 83, 17, 255);
            
            if(value==false)
            {
                colour = new Color32(144,29,68,255);
                colourDrop = new Color32(65, 8, 29, 255);
            }
            SetValue(SUNSET_CRATE_TIMER_BUTTON_COLOR, colour);
            SetValue(SUNSET_CRATE_TIMER_BUTTON_COLOR_DROP, colourDrop);
        }
        
        /// <summary>
        /// Same colour pairs again, written to the winter crate-timer keys.
        /// </summary>
        public void UpdateWinterCrateTimerColor(bool value)
        {
            Color32 colour = new Color32(3, 202, 46, 255);
            Color32 colourDrop = new Color32(0, 83, 17, 255);
            
            if(value==false)
            {
                colour = new Color32(144,29,68,255);
                colourDrop = new Color32(65, 8, 29, 255);
            }
            SetValue(WINTER_CRATE_TIMER_BUTTON_COLOR, colour);
            SetValue(WINTER_CRATE_TIMER_BUTTON_COLOR_DROP, colourDrop);
        }

        public void UpdateTopBarPosition(bool value)
        {
            SetValue(TOPBAR_POSITION, value);
        }
        
        public void UpdateWinterTopBarPosition(bool value)
        {
            SetValue(WINTER_TOPBAR_POSITION, value);
        }
        
        public void UpdateSunsetTopBarPosition(bool value)
        {
            SetValue(SUNSET_TOPBAR_POSITION, value);
        }
        
        /// <summary>
        /// Exactly one world flag and one shop flag are true for any of the three worlds, so only
        /// the matching world's UI shows.
        /// </summary>
        public void SetWorld(WorldType worldType)
        {
            SetValue(UI_WORLD_MAIN, worldType == WorldType.First);
            SetValue(UI_SHOP_GREENLAND, worldType == WorldType.First);
            SetValue(UI_WORLD_SUNSET, worldType == WorldType.Second);
            SetValue(UI_SHOP_SUNSET, worldType == WorldType.Second);
            SetValue(UI_WORLD_WINTER, worldType == WorldType.Third);
            SetValue(UI_SHOP_WINTER, worldType == WorldType.Third);
        }

        public void UpdateGreenlandIsFull(bool isFull)
        {
            SetValue(UI_INGAME_NOTIFICATION_GREEENLAND_FULL, isFull);
        }

        public void UpdateAchievementUIState(bool hasNew)
        {
            SetValue(UI_INGAME_NOTIFICATION_NEW_ACHIEVEMENT, hasNew);
        }

        public void UpdateSunsetIsFull(bool isFull)
        {
            SetValue(UI_INGAME_NOTIFICATION_SUNSET_FULL, isFull);
        }

        public void UpdateWinterIsFull(bool isFull)
        {
            SetValue(UI_INGAME_NOTIFICATION_WINTER_FULL, isFull);
        }


        public void UpdateWorldButtons(bool value)
        {
            SetValue(UI_WORLD_BUTTON_CHANGE, value);
        }
        
        public void UpdateGreenlandWorldButtons(bool value)
        {
            SetValue(UI_GREENLAND_WORLD_BUTTON_CHANGE, value);
        }
        
        public void UpdateSunsetWorldButtons(bool value)
        {
            SetValue(UI_SUNSETLAND_WORLD_BUTTON_CHANGE, value);
        }
        
        public void UpdateWinterWorldButtons(bool value)
        {
            SetValue(UI_WINTER_WORLD_BUTTON_CHANGE, value);
        }

        public void UpdateSunsetButtonAnimation(bool value)
        {
            SetValue(SUNSET_BUTTON_ANIMATION, value);
        }
        
        public void UpdatePrestigeBadgeButtonAnimation(bool value)
        {
            SetValue(PRESTIGE_BADGE_BUTTON_ANIMATION, value);
        }
        
        public void UpdatePrestigeButtonAnimation(bool value)
        {
            SetValue(PRESTIGE_BUTTON_ANIMATION, value);
        }
        
        public void UpdateWinterChestButtonAnimation(bool value)
        {
            SetValue(WINTERCHEST_BUTTON_ANIMATION, value);
        }
        
        public void UpdateWinterButtonAnimation(bool value)
        {
            SetValue(WINTER_BUTTON_ANIMATION, value);
        }

		public void SetShopButtonNoticationImage(bool hasNewItemInShop)
		{
			SetValue(GameDataContext.UI_SHOP_NOTIFICATION_NEW_ITEM, hasNewItemInShop);
		}

        public void SetShopBackground(string backgroundState)
        {
            SetValue(SHOP_BACKGROUND, backgroundState);
        }
        
        public void UpdateRemoveAdsText()
        {
            SetValue(REMOVEADS_TEXT_ACTIVE, !_dataProvider.IsRemoveAds());
        }
        
        /// <summary>
        /// Turns the new-item notification on when the store list gained an id since the last call,
        /// or when forced, then remembers the current ids.
        /// </summary>
        public void UpdateShopNotification(List<StoreItemData> storeListItems, bool forceNotification)
        {
            var result = false;
            // On the first call there is nothing to compare against, so no notification is shown,
            // even when forced.
            if (StoreItems.Count == 0)
            {
                result = false;
            }
            else
            {
                // A shorter list is never treated as new. Example: previous {a, b} and new {a, b,
                // c} gives true, while new {a} gives false unless forced.
                if (storeListItems.Count >= StoreItems.Count)
                {
                    foreach (var itemData in storeListItems)
                    {
                        if (StoreItems.Contains(itemData.id)==false)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                if (forceNotification)
                {
                    result = true;
                }
            }

            // The remembered ids are replaced by the current ones on every call, whatever the
            // result.
            StoreItems.Clear();

            foreach (var itemData in storeListItems)
            {
                StoreItems.Add(itemData.id);
            }

            SetValue(UI_INGAME_NOTIFICATION_SHOP_NEW, result);
        }

        /// <summary>
        /// Sets green or grey colours and labels for the sound and music buttons from the audio
        /// settings in the player data.
        /// </summary>
        public void UpdateSettingsMusicSoundButtons()
        {
            var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            
            Color32 colourOn = new Color32(55, 177, 102, 255);
            Color32 colourOff = new Color32(109, 120, 113, 255);

            String soundOnOffText = !playerData.AudioEnabled ? "0FF" : "ON";
            String musicOnOffText = !playerData.MusicEnabled ? "0FF" : "ON";
            
            Color32 soundColour = !playerData.AudioEnabled ? colourOff : colourOn;
            Color32 musicColour = !playerData.MusicEnabled ? colourOff : colourOn;
            
            SetValue(UI_SETTINGS_SOUND_IMAGE, soundColour);
            SetValue(UI_SETTINGS_MUSIC_IMAGE, musicColour);
            SetValue(UI_SETTINGS_SOUND_TEXT, "SOUND "+soundOnOffText);
            SetValue(UI_SETTINGS_MUSIC_TEXT, "MUSIC "+musicOnOffText);
        }

        /// <summary>
        /// The same state string goes to all four rewarded buttons, so they always show the same
        /// state.
        /// </summary>
        public void SetRewardedButtonState(String state)
        {
            SetValue(UI_REWARDED_DOUBLE_OFFLINE_GAIN_BUTTON_STATE, state);
            SetValue(UI_REWARDED_DOUBLE_GOLD_PRODUCTION_BUTTON_STATE, state);
            SetValue(UI_REWARDED_MYSTERYBOX_RESPIN_BUTTON_STATE, state);
            SetValue(UI_REWARDED_FASTERCRATES_BUTTON_STATE, state);
        }
        
        /// <summary>
        /// Plays the floating bonus effect at the tagged object and flies a world-specific currency
        /// effect to the currency icon, then pulses the icon.
        /// </summary>
        public void PlayBonusAnimation(String floatingBonusObjectName)
        {
            Debug.Log("played world change bonus animation");
            GameObject icon = GameObject.FindGameObjectWithTag("CurrencyIcon");
            var fxString = "goldFX";
            // The effect name depends on the active world; the default "goldFX" is used for any
            // other value.
            switch (World.ActiveWorld)
            {
                case WorldType.First:
                    fxString = "goldFX";
                    break;
                case WorldType.Second:
                    fxString = "bucksFX";
                    break;
                case WorldType.Third:
                    fxString = "winterFX";
                    break;
            }
            
            // Nothing plays, and the earned total is left unchanged, when no object is tagged
            // "CurrencyIcon".
            if (icon != null)
            {
				Vector3 floatingBonusTransformPosition = GameObject.FindGameObjectWithTag(floatingBonusObjectName).transform
					.position;

				GameObject fxToShow = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("floatingBonusFX");
				GameObject mergeActualFx = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("mergeFX");

				Vector3 pos = floatingBonusTransformPosition;
				// The effect is placed one unit in front of the main camera's z position so it
				// draws over the world.
				pos.z = Camera.main.transform.position.z + 1f;

				fxToShow.transform.position = pos;
				// Scale follows the camera's orthographic size, so the effect keeps the same
				// screen size at any zoom.
				fxToShow.transform.localScale = Vector3.one / 10f * Camera.main.orthographicSize;
                FloatingGameObject fo = fxToShow.GetComponent<FloatingGameObject>();
                
                double valueToShow = GetTotalEarnedCoin();
                double formattedShow = valueToShow;
                string suffix = Utils.GetFormattedValue(valueToShow, ref formattedShow);
                
                string text = formattedShow.ToString("##.0") + suffix;
                // The total is read, then set back to zero, so each bonus shows only what was
                // earned since the previous one.
                SetTotalEarnedCoin(0);
                
                fo.SetText(text, Color.white);
				fo.SetText(text);
				// Casts the world to the image type, so both enums must list their values in the
				// same order.
				fo.SetImageType((FloatingGameObjectType)World.ActiveWorld);
                fo.Animate();

				mergeActualFx.transform.position = pos;
				mergeActualFx.transform.localScale = Vector3.one / 10f * Camera.main.orthographicSize;

				float movementTime = 1f;

				GameObject xpFX = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject(fxString);
                xpFX.transform.position = floatingBonusTransformPosition;
                xpFX.transform.localScale = Vector3.one / 8f * Camera.main.orthographicSize;
                // The currency effect moves to the icon in one second and is deactivated one
                // second after arriving.
                LeanTween.move(xpFX, icon.transform.position, movementTime).setOnComplete(() =>
                {
                    LeanTween.delayedCall(movementTime, () =>{ xpFX.SetActive(false);});
                });
                LeanTween.delayedCall(movementTime, () =>
                {
                    // Running tweens on the icon are cancelled and its scale reset first, so
                    // overlapping bonuses do not pile up scale changes; the icon then grows to
                    // twice its size and back in 0.15 seconds each way.
                    LeanTween.cancel(icon);
                    icon.transform.localScale = Vector3.one;
                    LeanTween.scale(icon, Vector3.one * 2f, 0.15f).setEase(LeanTweenType.easeOutCubic).setOnComplete(
                        () => { LeanTween.scale(icon, Vector3.one, 0.15f).setEase(LeanTweenType.easeInCubic); });
                });
            }
        }

        public void SetTotalEarnedCoin(double totalEarned)
        {
            _totalEarned = totalEarned;
        }

        public double GetTotalEarnedCoin()
        {
            return _totalEarned;
        }

        public void SetEventPopupState(WinterEventPopupState state, WinterChestState youGotState = WinterChestState.None)
        {
            // The state name is lowercased before being stored.
            SetValue(UI_EVENTPOPUP_STATE, state.ToString().ToLower());
            
            // The you-got state is written only at event end; other states leave the previous
            // value.
            if (state == WinterEventPopupState.EventEnd)
            {
                SetValue(UI_EVENTPOPUP_YOUGOT_STATE, youGotState.ToString());
            }
        }

        /// <summary>
        /// Shows the prestige badge when the state is above zero. The first time a positive state
        /// is seen, the tutorial flag is set, the badge animation starts and the player data is
        /// saved.
        /// </summary>
        public void UpdatePrestigeBadges(int prestigeState)
        {
            var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            // PrestigeTutorial moves from 0 to 1 only once, so the animation and save do not
            // repeat on later calls.
            if (playerData != null && playerData.PrestigeTutorial == 0 && prestigeState > 0)
            {
                playerData.PrestigeTutorial = 1;
                UpdatePrestigeBadgeButtonAnimation(true);
                _dataProvider.PersistPlayerData();
            }
            SetValue(TOPBAR_PRESTIGE_BADGE_STATE, prestigeState>0);
            SetValue(TOPBAR_PRESTIGE_BADGE_ID, prestigeState);
        }

        /// <summary>
        /// Returns the numeric PackState at position LoopCount - 1 in AvailablePacks, wrapping
        /// around the list. Callers check AvailablePacks.Any() first, because an empty list would
        /// make the modulo divide by zero.
        /// </summary>
        int IterateLoopCountFunc()
        {
            var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            int packIndex = playerData.StarterPackData.LoopCount - 1;
            // Adding the count before the modulo keeps the index non-negative. Example: with three
            // packs, LoopCount 0 gives (-1 + 3) % 3 = 2, and LoopCount 5 gives (4 + 3) % 3 = 1.
            packIndex += _gameDataContext.AvailablePacks.Count;
            packIndex %= _gameDataContext.AvailablePacks.Count;
            return (int) _gameDataContext.AvailablePacks[packIndex];
        }

        /// <summary>
        /// Builds an image index for the starter-pack button from which worlds the player has
        /// experience in, whether remove-ads is owned, and the current pack in the rotation.
        /// </summary>
        public void SetStarterpackButtonImageState()
        {
            var playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            var hasSecondWorldExp = playerData.GetExperience(WorldType.Second) > 0;
            var hasThirdWorldExp = playerData.GetExperience(WorldType.Third) > 0;
            bool disableRemoveAds = _dataProvider.IsRemoveAds();
            
            var state = -1;
            
            // Base index: third-world experience gives 5 with remove-ads or 4 without; otherwise
            // second-world experience gives 2 or 0; otherwise 3 or 1.
            if (hasThirdWorldExp)
            {
                state = disableRemoveAds ? 5 : 4;
            }
            else
            {
                if (hasSecondWorldExp)
                {
                    state = disableRemoveAds ? 2 : 0;
                }
                else
                {
                    state = disableRemoveAds ? 3 : 1;
                }
            }

            if (playerData.StarterPackData.LoopCount>0)
            {
                if (AvailablePacks.Any())
                {
                    IterateLoopCount = IterateLoopCountFunc();

                    // A current pack value of 0 adds 6 and a value of 1 adds 12, so the index
                    // ranges from 0 to 17. Example: second-world experience without remove-ads (0)
                    // and pack value 1 gives 12.
                    switch (IterateLoopCount)
                    {
                        case 0:
                            state += 6;
                            break;
                        case 1:
                            state += 12;
                            break;
                    }
                }
            }

            // The index is passed to the bottom panel view, which sets the button image.
            BottomPanelView.UpdateStarterPackButton(state);
        }

        /// <summary>
        /// Fills the starter-pack popup title, item states and reward description, where each
        /// reward is a world's stored gold rate multiplied by a fixed number of seconds.
        /// </summary>
        public void UpdateStarterpackPopup(String titleText, String state)
        {
            var playerData = DataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            var hasSecondWorldExp = playerData.GetExperience(WorldType.Second) > 0;
            var hasThirdWorldExp = playerData.GetExperience(WorldType.Third) > 0;
            SetValue(STARTERPACK_POPUP_TITLE_TEXT,titleText);
            // A null state is replaced by a choice based on remove-ads ownership; a
            // caller-supplied state is used as given.
            if (state == null)
            {
                state = !_dataProvider.IsRemoveAds() ? "enableRemoveAds" : "disableRemoveAds";
            }
            else
            {
                Debug.Log("STATE STATE STATE "+state);
            }
            SetValue(STARTERPACK_POPUP_ITEM_STATE, state);

            // Shows coins only until the player has second-world experience; third-world
            // experience overrides this with all three currencies.
            String starterPackState = !hasSecondWorldExp ? "coins" : "coinsandbucks";
            
            if (hasThirdWorldExp)
            {
				SetValue(STARTERPACK_POPUP_ITEM_COINSBUCKS_STATE, "coinsbucksandazteccoins");
            }
            else
            {
                SetValue(STARTERPACK_POPUP_ITEM_COINSBUCKS_STATE, starterPackState);
            }

			// 7200 seconds (2 hours) with remove-ads and 5400 (1.5 hours) without. Example: a
			// stored rate of 10 per second without remove-ads gives 54000 before suffix
			// formatting.
			float iteratingTime = _dataProvider.IsRemoveAds() ? 7200f : 5400f;
            double responseFormattedValue = _gameDataContext.GetCurrentGoldPerSecond(WorldType.First)*iteratingTime;
            double responseSunsetFormattedValue = _gameDataContext.GetCurrentGoldPerSecond(WorldType.Second)*iteratingTime;
            double responseWinterFormattedValue = _gameDataContext.GetCurrentGoldPerSecond(WorldType.Third)*iteratingTime;

			double formattedValue = responseFormattedValue;
			string suffix = Utils.GetFormattedValue(responseFormattedValue, ref formattedValue);
			string format = formattedValue < 1000.0 ? "{0}{1}" : "{0:F2}{1}";
			var hexColour = "#545E66FF";
			var amountText = string.Format("<color={0}>{1}</color>",
				hexColour, string.Format(format, formattedValue.ToString("#.##"), suffix));
			
			double formattedValueSunset = responseSunsetFormattedValue;
			string suffixSunset = Utils.GetFormattedValue(responseSunsetFormattedValue, ref formattedValueSunset);
			string formatSunset = formattedValueSunset < 1000.0 ? "{0}{1}" : "{0:F2}{1}";
			var amounSunsettText = string.Format("<color={0}>{1}</color>",
				hexColour, string.Format(formatSunset, formattedValueSunset.ToString("#.##"), suffixSunset));
			
			
			double formattedValueWinter = responseWinterFormattedValue;
			string suffixWinter = Utils.GetFormattedValue(responseWinterFormattedValue, ref formattedValueWinter);
			string formatWinter = formattedValueWinter < 1000.0 ? "{0}{1}" : "{0:F2}{1}";
			var amountWinterText = string.Format("<color={0}>{1}</color>",
				hexColour, string.Format(formatWinter, formattedValueWinter.ToString("#.##"), suffixWinter));
            
            // Players with third-world experience get all three amounts, second-world players get
            // two, and other players get the coins amount under a separate description key.
            if (hasThirdWorldExp)
            {
				SetValue(STARTERPACK_POPUP_ITEM_COINSBUCKS_DESCRIPTION_TEXT, amountText+" COINS\n"+amounSunsettText+" DIAMONDS\n"+amountWinterText+"AZTEC COINS");
            }
            else if (hasSecondWorldExp)
            {
                SetValue(STARTERPACK_POPUP_ITEM_COINSBUCKS_DESCRIPTION_TEXT, amountText+" COINS\n"+amounSunsettText+" DIAMONDS");
            }
            else
            {
				SetValue(STARTERPACK_POPUP_ITEM_COINS_DESCRIPTION_TEXT, amountText + " COINS");
            }
        }
    }
}
