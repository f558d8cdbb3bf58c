/*
 * Grants offline earnings and schedules local notifications for one world, chosen from the worlds
 * array by the given WorldType. Initialize fetches services and subscribes OnApplicationPause.
 * Pausing stores the quit time and rebuilds the notification schedule, and resuming calls
 * GiveAccumulatedResources. That method reads the quit time back, clamps the absence to
 * maxOfflineTime and works out the party time. It then pays coins through
 * GiveAccumulatedSoftCurrency and crates through GiveAccumulatedCrates. Coin totals are kept in
 * fields so the welcome-back popup can appear later on a world change, and so the rewarded-ad
 * methods can add the same amount again.
 */
using System;
using System.Linq;
using Entitas;
using BrataRen.CityMerge.Components;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.Notifications;
using BrataRen.Framework.Notification;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using UnityEngine;
using BrataRen.CityMerge.Trackers;

namespace BrataRen.CityMerge.Controllers
{
    /// <summary>
    /// There is one instance per world. The second world's instance reads the first world's
    /// instance through its firstWorldOfllineCoin and firstWorldOfllineBox fields.
    /// </summary>
    public class BackgroundSpawnController : IInitializeSystem, ISystem
    {
        /// <summary>
        /// The quit time is stored under this key as DateTime.ToBinary text. It is parsed back with
        /// Convert.ToInt64 and DateTime.FromBinary.
        /// </summary>
        public const string QUIT_TIME_KEY = "quit_time";
        /// <summary>
        /// The presence of this key, not its value, marks that the first-launch tracking call was
        /// already made.
        /// </summary>
        public const string FIRST_INSTALL_KEY = "first_install";

        private WorldManager worldManager;
        private readonly World _world;
        private readonly World[] _worlds;
        private CrateSpawnController crateSpawnController;
        private DataProvider dataProvider;
        private IDataStore database;
        private GameConfig gameConfig;
        private GameDataContext gameDataContext;
        private BrataRen.Framework.UI.UINavigationController uiNavigationController;
        private MergeCityNavigationController mergeCityNavigationController;
        public MysteryBoxPanelController mysteryBoxPanelController;
        private INotification notificationManager;
        private WGridController gridController;
        /// <summary>
        /// newVal and newVal2x receive the display numbers from Utils.GetFormattedValue by ref
        /// before they are printed into the popup.
        /// </summary>
        private double newVal;
        private double newVal2x;
        /// <summary>
        /// The unrounded coin total from the last offline payout; each rewarded-doubling method
        /// adds it again as a long.
        /// </summary>
        private double doubleCoinAmount;
        /// <summary>
        /// When set, the next pause or resume skips tracking and payout and only clears the flag.
        /// </summary>
        private bool lastEndGameFromInterstitial;
        public double ThirdWorldTotalWin { get; set; }
       /// <summary>
       /// Values from the first world's last payout, read by the second world's delayed
       /// StartGameTracker call.
       /// </summary>
       public long firstWorldOfllineCoin;
       public int firstWorldOfllineBox;
        /// <summary>
        /// A value of -1 means nothing is pending. totalEarnedAccumulated holds a payout waiting
        /// for its world to become active. totalSecondEarnedAccumulated holds the amount passed to
        /// SetTotalEarnedCoin in the extra-double popup.
        /// </summary>
        private double totalEarnedAccumulated = -1d;
        private double totalSecondEarnedAccumulated = -1d;
        /// <summary>
        /// The worldType cast is used as an index into worlds, so the array must be ordered by
        /// WorldType value. The grid, world manager and navigation all come from the selected
        /// world.
        /// </summary>
        public BackgroundSpawnController(World[] worlds, WorldType worldType, CrateSpawnController crateSpawnController, GameDataContext gameDataContext)
        {
            _worlds = worlds;
            _world = _worlds[(int) worldType];
            gridController = _world.GridController;
            worldManager = _world.WorldManager;
            this.crateSpawnController = crateSpawnController;
            this.gameDataContext = gameDataContext;
            uiNavigationController = _world.NavigationController;
            mergeCityNavigationController = _world.MergeCityNavigationController;
        }

        /// <summary>
        /// The public payout and save methods use the services and config assigned here, so
        /// Initialize must have run before they are called.
        /// </summary>
        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gameConfig = _world.WorldConfig;
            database = ServiceLocator.Instance.GetService<IDataStore>();
            notificationManager = ServiceLocator.Instance.GetService<INotification>();
            SceneAttachment.AddPauseListener(OnApplicationPause);

            // On first launch only, this stores the flag and sends a start-game event with
            // all-zero counts.
            if (!database.HasKey(FIRST_INSTALL_KEY))
            {
                database.SetBool(FIRST_INSTALL_KEY, true, false);
                StartGameTracker.Track(0, 0, 0, 0);
            }
            
            // Only the first world's instance advances the game index, so it rises once per start
            // rather than once per world.
            if (_world.Type == WorldType.First)
            {
                TrackerPayload.IncreaseGameIndex();
            }
        }

        /// <summary>
        /// Stackable remaining time is saved on every pause and resume. For example, after a resume
        /// with EndGameTracker.typeInt 1 sets the flag, the next event still saves the quit time if
        /// pausing. It skips the end-game flag, the index increase and the payout, then clears the
        /// flag.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            CityMergeServices.GetStackableService().SaveRemainingTime();
            Debug.Log("### 11111 lastendgamefromint : " + lastEndGameFromInterstitial);
            if (pause)
            {
                SaveCurrentTime();
            }
            if (!lastEndGameFromInterstitial)
            {
                Debug.Log("### 22222 pause value : " + pause);
                if (pause)
                {
                    Debug.Log("### 33333 worldtype : " + _world.Type);
                    if (_world.Type == WorldType.First)
                    {
                        Debug.Log("### 44444 endgmae : ");
                        // Only the first world writes sendEndgame, so it is set once per pause.
                        database.SetBool("sendEndgame", true, false);
                        Debug.Log("Send end game event : " + EndGameTracker.typeInt);
                    }
                }
                else
                {
                    // typeInt 0 counts the resume as a new game for the first world, and typeInt 1
                    // arms the skip flag. The payout runs in both cases.
                    if (EndGameTracker.typeInt == 0)
                    {
                        if (_world.Type == WorldType.First)
                        {
                            TrackerPayload.IncreaseGameIndex();
                        }
                    }
                    else if (EndGameTracker.typeInt == 1)
                    {
                        lastEndGameFromInterstitial = true;
                    }

                    GiveAccumulatedResources();
                }
            }
            else
            {
                lastEndGameFromInterstitial = false;
            }
        }

        /// <summary>
        /// The quit time is persisted at once. Then all notifications are cleared and cancelled
        /// before rescheduling, which runs only when notifications are both enabled and asked for.
        /// </summary>
        public void SaveCurrentTime()
        {
            database.SetString(QUIT_TIME_KEY, DateTime.Now.ToBinary().ToString(), false);
            database.PersistData();

            notificationManager.ClearAll();
            notificationManager.CancelAll();

            if (dataProvider.GetLocalNotificationsEnabled() && dataProvider.GetIsAskForLocalNotification())
            {
                ScheduleDay1Notification();
                ScheduleDay7Notification();
                ScheduleLandFullNotification();
                ScheduleBankFullNotification();
                ScheduleDoubleCoinExpiredNotification();
                ScheduleGiftBoxNotification();
            }
        }

        private void ScheduleDay1Notification()
        {
            // Each Schedule method adds its notification only if that id is not already
            // registered, then calls Notify on the id.
            if (!notificationManager.HasNotificationWithId(NotificationIdList.Day1Retention))
            {
                // The delay is in milliseconds. For one day that is 86,400,000 ms.
                notificationManager.Add(new NotificationData(NotificationIdList.Day1Retention, "Merge Candy!", "Its been a while. Those candies won’t merge themselves!", TimeSpan.FromDays(1).Ticks / TimeSpan.TicksPerMillisecond, null));
            }

            notificationManager.Notify(NotificationIdList.Day1Retention);
        }

        /// <summary>
        /// True only when every world's gift box is ready for claim. Aggregate starts from true, so
        /// an empty array also gives true.
        /// </summary>
        private bool IsReadyForGiftNotificatin()
        {
            return _worlds.Aggregate(true, (current, world) => current && world.GiftBoxReplenishController.ReadyForClaim);
        }
        private void ScheduleGiftBoxNotification()
        {
            // The gift notification also needs HasGiftBefore, and it uses this world's replenish
            // timer as its delay.
            var playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            
            if (IsReadyForGiftNotificatin() && playerData.HasGiftBefore)
            {
                if (!notificationManager.HasNotificationWithId(NotificationIdList.GiftBox))
                {
                    notificationManager.Add(new NotificationData(NotificationIdList.GiftBox, "Merge Candy!", "Free Gift Box is now available!", _world.GiftBoxReplenishController.TimerMilliseconds, null));
                }
                notificationManager.Notify(NotificationIdList.GiftBox);
            }
        }
        
        private void ScheduleDay7Notification()
        {
            if (!notificationManager.HasNotificationWithId(NotificationIdList.Day7Retention))
            {
                notificationManager.Add(new NotificationData(NotificationIdList.Day7Retention, "Merge Canu!", "Your candies are losing their luster. Come back and tend to them!", TimeSpan.FromDays(7).Ticks / TimeSpan.TicksPerMillisecond, null));
            }

            notificationManager.Notify(NotificationIdList.Day7Retention);
        }

        private void ScheduleBankFullNotification()
        {
            if (!notificationManager.HasNotificationWithId(NotificationIdList.MaxGoldAway))
            {
                // The delay is maxOfflineTime in whole minutes: 7,250 s becomes 120 min, or
                // 7,200,000 ms, dropping the extra 50 s.
                notificationManager.Add(new NotificationData(NotificationIdList.MaxGoldAway, Application.productName, "Your bank is full. Come back to spend your gold and discover new candies!", TimeSpan.FromMinutes((int)(gameConfig.maxOfflineTime / 60f)).Ticks / TimeSpan.TicksPerMillisecond, null));
            }

            notificationManager.Notify(NotificationIdList.MaxGoldAway);
        }
        private void ScheduleLandFullNotification()
        {
            // Each drop-increase purchase halves the spawn time with integer division. For
            // example, 45 s becomes 22 s, then 11 s with both purchases.
            long spawnTime = (long)gameConfig.crateSpawnTime;
            if (dataProvider.HasPurchasedDropIncrease())
            {
                spawnTime /= 2;
            }
            
            if (dataProvider.HasPurchasedDropIncrease4X())
            {
                spawnTime /= 2;
            }

            // Empty cells are summed over all worlds, and the delay is cells × spawn seconds. For
            // example, 10 cells at 15 s give 150,000 ms, and zero cells give zero delay.
            int numEmptyCells = _worlds.Sum(w => w.GridController.GetNumEmptyCells());
           

            if (!notificationManager.HasNotificationWithId(NotificationIdList.LandFull))
            {
                notificationManager.Add(new NotificationData(NotificationIdList.LandFull, Application.productName, "Your board is full. So many candy boxes to open!", TimeSpan.FromSeconds(numEmptyCells * (int)spawnTime).Ticks / TimeSpan.TicksPerMillisecond));
            }

            notificationManager.Notify(NotificationIdList.LandFull);
        }

        private void ScheduleDoubleCoinExpiredNotification()
        {
            // Reads this world's boost seconds. Nothing is scheduled once it reaches zero, and
            // fractions are cut when converting to a delay.
            float remainingBoostTime = CityMergeServices.GetStackableService().RemainingTime[(int)_world.Type];

            if (remainingBoostTime > 0)
            {
                if (!notificationManager.HasNotificationWithId(NotificationIdList.DoubleCoinExpired))
                {
                    notificationManager.Add(new NotificationData(NotificationIdList.DoubleCoinExpired, Application.productName, "Your Double Coin Production Boost has expired! Activate it again for more coins!", TimeSpan.FromSeconds((int)remainingBoostTime).Ticks / TimeSpan.TicksPerMillisecond));
                }

                notificationManager.Notify(NotificationIdList.DoubleCoinExpired);
            }
        }

        /// <summary>
        /// Runs on resume, and nothing is paid without a stored quit time. While
        /// ShopPanelController.IsWatchingRewardingVideo is set, only the delayed start-game event
        /// for the active world is sent.
        /// </summary>
        public void GiveAccumulatedResources()
        {
            #region BRATAREN_ANALYTICS
            
            if (database.HasKey(QUIT_TIME_KEY) && UI.ShopPanelController.IsWatchingRewardingVideo && _world.Type == World.ActiveWorld)
            {
                LeanTween.delayedCall(1f, () =>
                {
                    StartGameTracker.Track(0, 0, 0, 0);
                });
            }
            
            #endregion
            
            if (database.HasKey(QUIT_TIME_KEY) && !UI.ShopPanelController.IsWatchingRewardingVideo)
            {
                string quitTimeText = database.GetString(QUIT_TIME_KEY, DateTime.Now.ToBinary().ToString());

                long quitTimeLong = System.Convert.ToInt64(quitTimeText);
                DateTime quitTime = DateTime.FromBinary(quitTimeLong);
                float partyDiff;

                if (_world.Type == WorldType.Third)
                {
                    // Called with the quit time before the payout below, which reads each
                    // building's frozen-house state and times.
                    _world.FrozenHouseController.FreezeOfflineBuilding(quitTime);
                }

                float diffSeconds = (float) DateTime.Now.Subtract(quitTime).TotalSeconds;
                // The absence is clamped to 0..maxOfflineTime. A clock set back gives 0, and a
                // very long absence gives maxOfflineTime.
                diffSeconds = Mathf.Clamp(diffSeconds, 0f, gameConfig.maxOfflineTime);

                PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");

                bool isMaxLevelBuilding = playerData.HasMaxLevelBuilding(_world.Type);

                var partyEndTime = new DateTime(playerData.PartyEndTime);
                var partyRemainingDiff = partyEndTime.Subtract(DateTime.Now);

                // partyDiff is the number of party seconds during the absence. A max-level
                // building or a still-running party counts the whole clamped absence. Otherwise it
                // runs from quit to party end: quitting at 10:00 with the party ending at 10:20
                // gives 1,200 s, or 0 if the party ended before quitting.
                if (isMaxLevelBuilding)
                {
                    partyDiff = diffSeconds;
                }
                else if (partyRemainingDiff.TotalMilliseconds >= 0)
                {
                    partyDiff = diffSeconds;
                }
                else
                {
                    var partyDurationEarlierDiff = partyEndTime.Subtract(quitTime);
                    partyDiff = partyDurationEarlierDiff.TotalMilliseconds > 0 ? (float) partyDurationEarlierDiff.TotalSeconds : 0;
                }

                // Each case pays coins and crates and reduces the boost time by the absence. The
                // first world stores its counts for the second world's tracker event.
                switch (_world.Type)
                {
                    case WorldType.First:
                        firstWorldOfllineCoin = GiveAccumulatedSoftCurrency(diffSeconds, 0);
                        firstWorldOfllineBox = GiveAccumulatedCrates(diffSeconds);
                        CityMergeServices.GetStackableService().DecreaseOfflineRemainingTime(diffSeconds, _world.Type);
                        break;
                    case WorldType.Second:
                      
                        // The second world's coins and crates are granted inside this call one
                        // second later. It reports whatever the first world last stored.
                        LeanTween.delayedCall(1f, () =>
                        {
                            StartGameTracker.Track(
                                _worlds[(int)WorldType.First].BackgroundSpawnController.firstWorldOfllineCoin,
                                _worlds[(int)WorldType.First].BackgroundSpawnController.firstWorldOfllineBox,
                                GiveAccumulatedSoftCurrency(diffSeconds, partyDiff),
                                GiveAccumulatedCrates(diffSeconds));
                        });
                        CityMergeServices.GetStackableService().DecreaseOfflineRemainingTime(diffSeconds, _world.Type);
                        break;
                    case WorldType.Third:
                        GiveAccumulatedSoftCurrency(diffSeconds, 0);
                        GiveAccumulatedCrates(diffSeconds);
                        CityMergeServices.GetStackableService().DecreaseOfflineRemainingTime(diffSeconds, _world.Type);
                        break;
                }
            }
        }

        /// <summary>
        /// diffSeconds here is the clamped number of seconds away, not a timestamp. Only the second
        /// world passes a non-zero partyDiff.
        /// </summary>
        private long GiveAccumulatedSoftCurrency(float diffSeconds, double partyDiff)// comes from case
        {
            float[] boostRemainingTimes = CityMergeServices.GetStackableService().RemainingTime;
            double total = 0;
            // Absences of 120 s or less pay nothing and return 0.
            if (diffSeconds > 120)
            {
                Debug.Log("111111 quit time : " + _world.Type + " --> " + diffSeconds);

                foreach (var building in _world.GetAllBuildingEntities())
                {
                    if (_world.Type == WorldType.Second)
                    {
                        Debug.Log("kkkkkkkk quit time : " + _world.Type + " --> ");    
                    }

                    bool isPartyBuilding = building.hasPartyHouse && building.partyHouse.HavingFun;
                    bool isFrozenBuilding = building.hasFrozenHouse && building.frozenHouse.State == FrozenHouseState.Frozen;

                    // Earnings count whole periods only: 100 s at a 30 s period gives 3. A party
                    // halves the per-period rate, and a frozen state doubles it.
                    int multiplication = (int)(diffSeconds / building.softCurrencyGenerator.softCurrencyGenPeriod);
                    double rawBuildingEarning = SoftCurrencyGenFactory.Instance.GetsoftCurrencyGen(building, _world.Type);
                    rawBuildingEarning /= !isPartyBuilding ? 1 : 2;
                    rawBuildingEarning *= !isFrozenBuilding ? 1 : 2;
                    double buildingEarning = multiplication * rawBuildingEarning;

                    // The boost applies only in the first world. It adds the rate again over the
                    // shorter of the absence and the boost time, without rounding to whole
                    // periods. For example, rate 10, period 5, absence 100 and boost 40 give 200 +
                    // 80.
                    if (boostRemainingTimes[(int)_world.Type] > 0 && _world.Type == WorldType.First)
                    {
                        float boostedDiffSeconds = diffSeconds > boostRemainingTimes[(int) _world.Type] ? boostRemainingTimes[(int) _world.Type] : diffSeconds;
                        buildingEarning += rawBuildingEarning * (boostedDiffSeconds / building.softCurrencyGenerator.softCurrencyGenPeriod);
                    }
                    // Party example: rate 10 halved to 5, period 5, absence 100 and partyDiff 40
                    // give 20×5 + 8×5 = 140. This branch replaces multiplication with the party
                    // period count.
                    if (isPartyBuilding)
                    {
                        multiplication = (int)(partyDiff / building.softCurrencyGenerator.softCurrencyGenPeriod);
                        buildingEarning += multiplication * rawBuildingEarning;
                    }

                    // Frozen buildings swap the flat amount for the time-split amount from
                    // GiveFroozenBuildingCurrency. The subtraction uses multiplication as it
                    // stands after the party branch.
                    if (isFrozenBuilding)
                    {
                        buildingEarning -=  multiplication * rawBuildingEarning;
                        buildingEarning += GiveFroozenBuildingCurrency(building, rawBuildingEarning);
                    }
                    total += buildingEarning;
                }
                // The summed earnings are scaled to a tenth before paying, so 1,400 becomes 140.
                // The paid amount is truncated to a long.
                total *= 0.1f;

                if (_world.Type == WorldType.Third)
                {
                    ThirdWorldTotalWin = total;
                    dataProvider.AddSoftCurrency((long) total, _world.Type);
                }
                else
                {
                    dataProvider.AddSoftCurrency((long)total, _world.Type);
                }

                doubleCoinAmount = total;

                // The popup appears only when the total is above 1 coin and the tutorial allows
                // it. In the active world it shows now; otherwise the total waits for
                // OnWorldChange.
                if (total > 1d && Tutorial.TutorialScriptLibrary.CanShowPopup())
                {
                    Debug.Log("jjjjj");
                    newVal = total;

                    double total2x = total * 2d;
                    newVal2x = 2d * newVal;
                    string formatChar = Utils.GetFormattedValue(total, ref newVal);
                    string formatChar2x = Utils.GetFormattedValue(total2x, ref newVal2x);

                    if (World.ActiveWorld == _world.Type)
                    {
                        gameDataContext.SetAccumulatedCurrencyPopup("WELCOME BACK", "You earned : " + newVal.ToString("#.##") + "" + formatChar, "Watch an ad to double it to", newVal2x.ToString("#.##") + "" + formatChar2x, "doubleOffline");
                        gameDataContext.SetTotalEarnedCoin(total);
                        uiNavigationController.PushView("accumulated_currency_panel", false);
                        
                        Debug.Log("******** 4444444");
                        // Shifts the previous pending value into totalSecondEarnedAccumulated and
                        // resets the pending slot to -1.
                        totalSecondEarnedAccumulated = totalEarnedAccumulated;
                        totalEarnedAccumulated = -1;
                    }
                    else
                    {
                        totalEarnedAccumulated = total;
                        // Removing before adding keeps a single subscription even when several
                        // payouts defer in a row.
                        World.WorldChangeEventHandler -= OnWorldChange;
                        World.WorldChangeEventHandler += OnWorldChange;
                    }

                }
            }

            // Returns 0 for short absences; the cast truncates, so 140.9 gives 140.
            return (long)total;
        }

        /// <summary>
        /// Returns 0 when the building has no frozen-house component. The quit time is read again
        /// from the store rather than passed in.
        /// </summary>
        private double GiveFroozenBuildingCurrency(Entity building, double rawBuildingEarning)
        {
            double froozenBuildingVal = 0;
            if (building.hasFrozenHouse)
            {
                DateTime beginTime = new DateTime(building.frozenHouse.BeginTime);
                DateTime endTime = new DateTime(building.frozenHouse.EndTime);
                DateTime nowTime = DateTime.Now;
                
                string quitTimeText = database.GetString(QUIT_TIME_KEY, DateTime.Now.ToBinary().ToString());
                long quitTimeLong = System.Convert.ToInt64(quitTimeText);
                DateTime quitTime = DateTime.FromBinary(quitTimeLong);
                // The absence counts up to maxOfflineTime, as it does for the other buildings.
                nowTime = quitTime.AddSeconds(Mathf.Clamp((float) nowTime.Subtract(quitTime).TotalSeconds, 0f, gameConfig.maxOfflineTime));

                // Frozen periods from quit time to freeze end (or to now, if that comes first) are
                // paid at the full rate. Periods after the end are paid at half rate. If freezing
                // ended before quitting, the whole absence is paid at the full rate.
                double diffFrozenTime = (endTime < nowTime ? endTime : nowTime).Subtract(quitTime).TotalSeconds;

                // Example: quit at 10:00, freeze end at 10:30, capped now at 11:00, period 60 s
                // and rate 20. That gives 30 periods × 20 = 600 during the freeze plus 30 × 20 ×
                // 0.5 = 300 after, for 900. A difference of exactly 0 pays nothing.
                if (diffFrozenTime>0)
                {
                    int multiplication = (int)(diffFrozenTime / building.softCurrencyGenerator.softCurrencyGenPeriod);
                    froozenBuildingVal += multiplication * rawBuildingEarning;

                    double nowDiffFrozenTime = nowTime.Subtract(endTime).TotalSeconds;

                    if (nowDiffFrozenTime > 0)
                    {
                        multiplication = (int)(nowDiffFrozenTime / building.softCurrencyGenerator.softCurrencyGenPeriod);
                        froozenBuildingVal += multiplication * rawBuildingEarning * .5f;
                    }
                }
                else if (diffFrozenTime < 0)
                {
                    double nowDiffFrozenTime = nowTime.Subtract(quitTime).TotalSeconds;

                    int multiplication = (int)(nowDiffFrozenTime / building.softCurrencyGenerator.softCurrencyGenPeriod);
                    froozenBuildingVal += multiplication * rawBuildingEarning;
                }
            }
            return froozenBuildingVal;
        }

        /// <summary>
        /// Runs on every world change while subscribed. It shows the deferred popup only once this
        /// instance's world is active with a positive pending total, then unsubscribes; otherwise
        /// it stays subscribed.
        /// </summary>
        private void OnWorldChange(WorldType oldtype)
        {
            if (totalEarnedAccumulated > 0 && World.ActiveWorld == _world.Type)
            {
                string formatChar = Utils.GetFormattedValue(totalEarnedAccumulated, ref newVal);
                string formatChar2x = Utils.GetFormattedValue(totalEarnedAccumulated*2d, ref newVal2x);
                gameDataContext.SetAccumulatedCurrencyPopup("WELCOME BACK", "You earned : " + newVal.ToString("#.##") + "" + formatChar, "Watch an ad to double it to", newVal2x.ToString("#.##") + "" + formatChar2x, "doubleOffline");
                gameDataContext.SetTotalEarnedCoin(totalEarnedAccumulated);
                uiNavigationController.PushView("accumulated_currency_panel", false);
                

                Debug.Log("******** 5555555");
                totalSecondEarnedAccumulated = totalEarnedAccumulated;
                totalEarnedAccumulated = -1;
                World.WorldChangeEventHandler -= OnWorldChange;
            }
        }
        
        /// <summary>
        /// Pays doubleCoinAmount again, so the offline gain is received twice. If an extra doubling
        /// is allowed and this world is active, it offers a second popup showing twice and four
        /// times the amount. It also saves the shown value and suffix to PlayerPrefs.
        /// </summary>
        public void GiveDoubleOfflineGainRewarded(bool canShowExtraDouble)
        {
            dataProvider.AddSoftCurrency((long)doubleCoinAmount, _world.Type);
            Debug.Log("+% GiveDoubleOfflineGainRewarded canShowExtraDouble : " + canShowExtraDouble);
            Debug.Log("+% GiveDoubleOfflineGainRewarded World.ActiveWorld : " + World.ActiveWorld);
            Debug.Log("+% GiveDoubleOfflineGainRewarded _world.Type : " + _world.Type);
            Debug.Log("+% GiveDoubleOfflineGainRewarded totalEarnedAccumulated : " + totalEarnedAccumulated);
            Debug.Log("+% GiveDoubleOfflineGainRewarded totalSecondEarnedAccumulated : " + totalSecondEarnedAccumulated);
            Debug.Log("+% GiveDoubleOfflineGainRewarded doubleCoinAmount : " + doubleCoinAmount);
            if (doubleCoinAmount > 0 && canShowExtraDouble && World.ActiveWorld == _world.Type)
            {
                Debug.Log("+% GiveDoubleOfflineGainRewarded entered: ");
                string formatChar = Utils.GetFormattedValue(doubleCoinAmount * 2d, ref newVal);
                string formatChar2x = Utils.GetFormattedValue(doubleCoinAmount * 4d, ref newVal2x);
                gameDataContext.SetAccumulatedCurrencyPopup("DOUBLE IT AGAIN?", "You earned : <color=#FF8700FF>" + newVal.ToString("#.##") + "" + formatChar + "</color>", "Watch an ad to double it to",
                    "<color=#A266FBFF>" + newVal2x.ToString("#.##") + "</color>" + "<color=#A266FBFF>" + formatChar2x + "</color>", "extraDoubleOffline");
                gameDataContext.SetTotalEarnedCoin(totalSecondEarnedAccumulated);
                PlayerPrefs.SetString("newValhack" , newVal.ToString("#.##"));
                PlayerPrefs.SetString("formatCharhack" , formatChar);
                uiNavigationController.PushView("accumulated_currency_panel", false);

                Debug.Log("+% GiveDoubleOfflineGainRewarded accumulated_currency_panel opened: ");
                totalSecondEarnedAccumulated = -1;
            }
        }
        
        /// <summary>
        /// Pays doubleCoinAmount one more time on top of the earlier grants.
        /// </summary>
        public void GiveExtraDoubleOfflineGainRewarded()
        {
            dataProvider.AddSoftCurrency((long)doubleCoinAmount, _world.Type);
        }

        /// <summary>
        /// Returns 0 while the tutorial blocks popups. The spawn time halves per purchase: 60 s
        /// becomes 30 s, or 15 s with both.
        /// </summary>
        private int GiveAccumulatedCrates(float diffSeconds)
        {
            if (Tutorial.TutorialScriptLibrary.CanShowPopup())
            {
                float crateSpawn = !dataProvider.HasPurchasedDropIncrease()
                    ? gameConfig.crateSpawnTime
                    : gameConfig.crateSpawnTime / 2f;

                crateSpawn /= !dataProvider.HasPurchasedDropIncrease4X() ? 1 : 2;
                int total = (int) (diffSeconds / crateSpawn);
                int count = 0;
                
                // Attempts equal the whole spawn intervals in the absence, and each succeeds only
                // below maxCrates when SpawnWeightedCrate returns true. For example, 600 s at 30 s
                // gives 20 attempts; with 15 crates and a maximum of 20, at most 5 spawn. The
                // count of successes is returned.
                for (int i = 0; i < total; i++)
                {
                    if (_world.GetCrateCount(_world.Type) < gameConfig.maxCrates && crateSpawnController.SpawnWeightedCrate())
                        count++;
                }
                return count;
            }
            else
            {
                return 0;
            }
        }
    }
}
