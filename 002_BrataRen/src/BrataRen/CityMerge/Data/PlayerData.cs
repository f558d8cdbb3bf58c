/*
 * Turns live Entitas board entities into saveable PlayerBuilding records and keeps the player's
 * saved state in PlayerData: currencies, experience, purchase and UI flags, and one NewWorldData
 * entry per world, indexed by the int value of WorldType. Each PlayerData setter marks IsDirty
 * only when the value actually changes. Building records reach the same flag through
 * ProperyChanged, which AddPlayerBuilding subscribes to each record it stores. First-world values
 * are written twice, once into top-level fields such as PlayerSoftCurrency, Experience and
 * playerBuildings and once into NewWorldData; other worlds live only in NewWorldData. NewWorldData
 * starts empty, so it must hold an entry for each world index before any per-world call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Game.Scripts.Controllers;
using Game.Scripts.Controllers.GAchievement;
using Game.Scripts.Data;
using Game.Scripts.Data.GAchievement;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using JetBrains.Annotations;
using UnityEngine;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// A snapshot of one board entity, building or crate, in a form that can be saved. Each
    /// property setter raises PropertyChanged only when the stored value changes, so listeners see
    /// real edits and not repeated writes.
    /// </summary>
    [Serializable]
    public class PlayerBuilding : INotifyPropertyChanged
    {
        /// <summary>
        /// The explicit numbers fix what is stored for each member, so reordering the members does
        /// not change saved values.
        /// </summary>
        public enum MysteryType
        {
            Spawn = 0,
            Shop = 1
        }

        private BuildingType _type;
        private int _level;
        private CityIntVector2 _gridPosition;
        private bool _isCrate;
        private float _currGenSpawnTimeRemaining;
        private bool _isMysteryBox;
        private string _crateId;
        private WorldType _worldType;
        private string _buildingId;
        /// <summary>
        /// Stays -1 for records made with the parameterless constructor; the entity constructor
        /// overwrites it with the view's entity id.
        /// </summary>
        private int entityId = -1;
        private MysteryType _mysteryBoxType;
        private bool _havingFun;
        private bool _isMaxLevel;
        /// <summary>
        /// FreezeBegin and FreezeEnd are read by FreezeProcess as DateTime tick counts, not
        /// seconds.
        /// </summary>
        private long _freezeBegin;
        private long _freezeEnd;
        private long _freezeCooldown;

        public PlayerBuilding()
        {
        }

        /// <summary>
        /// Copies the entity's components through the property setters. No handler is attached yet
        /// at this point, so these writes raise events nobody hears and do not mark PlayerData
        /// dirty. The entity must have view and grid components, which are read without a
        /// has-check.
        /// </summary>
        public PlayerBuilding(Entitas.Entity entity)
        {
            // A building supplies type, level and id. A crate supplies type and level from the
            // building it contains and leaves BuildingId null. An entity with neither component
            // keeps the defaults.
            if (entity.hasBuilding)
            {
                Type = entity.building.buildingType;
                Level = entity.building.level;
                BuildingId = entity.building.id;
            }
            else if (entity.hasCrate)
            {
                Type = entity.crate.buildingData.buildingType;
                Level = entity.crate.buildingData.level;
            }

            // Entities without a world component are filed under the first world.
            WorldType = entity.hasWorld ? entity.world.WorldType : WorldType.First;
            EntityId = entity.view.entityId;
            if (entity.hasSoftCurrencyGenerator)
            {
                // Stored as seconds left relative to Unity's game clock; for example, a next spawn
                // at 130 s read at Time.time 100 s stores 30.
                CurrGenSpawnTimeRemaining =
                    entity.softCurrencyGenerator.nextSoftCurrGenTime - UnityEngine.Time.time;
            }

            GridPosition = entity.grid.gridPosition;
            IsCrate = entity.hasCrate;
            IsMysteryBox = entity.hasMysteryBox;
            if (entity.hasCrate)
            {
                CrateId = entity.crate.crateId;
            }

            // Looks up the building's static config by id and flags it as max level when
            // maxMergeMult, cast to int, equals 1. The loop stops at the first matching id, and an
            // id with no match leaves the flag false.
            if (entity.hasBuilding)
            {
                DataProvider dataProvider = Framework.Services.ServiceLocator.Instance.GetService<DataProvider>();
                List<BuildingVO> buildings = dataProvider.GetSingleData<BuildingData>
                    ("Data/Buildings/building_data").buildingData;

                foreach (var building in buildings)
                {
                    if (BuildingId.Equals(building.id))
                    {
                        // Writes the field directly, so no PropertyChanged is raised for it.
                        _isMaxLevel = (int) building.maxMergeMult == 1;
                        break;
                    }
                }
            }
        }

        public BuildingType Type
        {
            get => _type;
            set
            {
                // The event is raised after the field is written, so handlers read the new value.
                // PlayerData's handler only sets its dirty flag.
                if (_type != value) { _type = value; OnPropertyChanged(); }
            }
        }

        public int Level
        {
            get => _level;
            set
            {
                if (_level != value) { _level = value; OnPropertyChanged(); }
            }
        }

        public CityIntVector2 GridPosition
        {
            get => _gridPosition;
            set
            {
                if (_gridPosition != value) { _gridPosition = value; OnPropertyChanged(); }
            }
        }

        public bool IsCrate
        {
            get => _isCrate;
            set
            {
                if (_isCrate != value) { _isCrate = value; OnPropertyChanged(); }
            }
        }

        public float CurrGenSpawnTimeRemaining
        {
            get => _currGenSpawnTimeRemaining;
            set
            {
                // Floats are compared against PlayerData.Tolerance, so a change of 1e-9 or less
                // raises no event; the following line still stores the new value.
                if (Math.Abs(_currGenSpawnTimeRemaining - value) > PlayerData.Tolerance) { _currGenSpawnTimeRemaining = value; OnPropertyChanged(); }
                _currGenSpawnTimeRemaining = value;
            }
        }

        public bool IsMysteryBox
        {
            get => _isMysteryBox;
            set
            {
                if (_isMysteryBox != value) { _isMysteryBox = value; OnPropertyChanged(); }
            }
        }

        public string CrateId
        {
            get => _crateId;
            set
            {
                if (_crateId != value) { _crateId = value; OnPropertyChanged(); }
            }
        }

        public WorldType WorldType
        {
            get => _worldType;
            set
            {
                if (_worldType != value) { _worldType = value; OnPropertyChanged(); }
            }
        }

        public string BuildingId
        {
            get => _buildingId;
            set
            {
                if (_buildingId != value) { _buildingId = value; OnPropertyChanged(); }
            }
        }

        public int EntityId
        {
            get => entityId;
            set
            {
                if (entityId != value) { entityId = value; OnPropertyChanged(); }
            }
        }

        public MysteryType MysteryBoxType
        {
            get => _mysteryBoxType;
            set
            {
                if (_mysteryBoxType != value) { _mysteryBoxType = value; OnPropertyChanged(); }
            }
        }

        public bool HavingFun
        {
            get => _havingFun;
            set
            {
                if (_havingFun != value) { _havingFun = value; OnPropertyChanged(); }
            }
        }

        public bool IsMaxLevel
        {
            get => _isMaxLevel;
            set
            {
                if (_isMaxLevel != value) { _isMaxLevel = value; OnPropertyChanged(); }
            }
        }

        public long FreezeBegin
        {
            get => _freezeBegin;
            set
            {
                if (_freezeBegin != value) { _freezeBegin = value; OnPropertyChanged(); }
            }
        }

        public long FreezeEnd
        {
            get => _freezeEnd;
            set
            {
                if (_freezeEnd != value) { _freezeEnd = value; OnPropertyChanged(); }
            }
        }

        public long FreezeCooldown
        {
            get => _freezeCooldown;
            set
            {
                if (_freezeCooldown != value) { _freezeCooldown = value; OnPropertyChanged(); }
            }
        }

        /// <summary>
        /// Fraction of the freeze window that has elapsed, measured on the local clock. With
        /// FreezeBegin at tick T and FreezeEnd 60 s later, reading 30 s after T gives 0.5. Before
        /// the start the value is negative, and past the end it exceeds 1.
        /// </summary>
        public float FreezeProcess
        {
            get
            {
                var freezeBegin = new DateTime(_freezeBegin);
                var freezeEnd = new DateTime(_freezeEnd);
                var timePassed = DateTime.Now.Subtract(freezeBegin).TotalSeconds;
                var totalTime = freezeEnd.Subtract(freezeBegin).TotalSeconds;
                return (float) timePassed / (float) totalTime;
            }
        }

        /// <summary>
        /// When FreezeEnd is after FreezeBegin, this is true once the local clock reaches
        /// FreezeEnd. When the two are equal and time has passed since then, the float division
        /// gives positive infinity, which also counts as frozen.
        /// </summary>
        public bool IsFrozen => FreezeProcess >= 1;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// No setter passes a name and the parameter has no CallerMemberName, so every event
        /// carries a null PropertyName and handlers cannot tell which property changed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// IsDirty is the single change flag for everything held here, including building records and
    /// the winter event data, both hooked up through ProperyChanged.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Threshold for treating two doubles as equal, used by the currency setters and by
        /// PlayerBuilding's timer setter.
        /// </summary>
        public static readonly double Tolerance = 1e-9;

        /// <summary>
        /// Has no initializer, so it must be assigned before AddPlayerBuilding stores a first-world
        /// building.
        /// </summary>
        public List<PlayerBuilding> playerBuildings;
        /// <summary>
        /// Changes made to these collections in place do not touch IsDirty; only the setters and
        /// the explicit calls below raise it.
        /// </summary>
        public List<string> unlockedBuildingIds = new List<string>();
        public Dictionary<string, int> buildingPurchaseCount = new Dictionary<string, int>();
        /// <summary>
        /// Indexed by (int)WorldType everywhere. It is readonly and starts empty, so entries must
        /// be added before any per-world getter or setter runs; otherwise indexing throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public readonly List<PlayerNewWorldData> NewWorldData = new List<PlayerNewWorldData>();
        public WinterChestData WinterChestData;
        public WinterEventData WinterEventData;
        public StarterPackData StarterPackData;
        public WinterBadgeData WinterBadgeData;

        private bool isAskForLocalNotification = false;
        private bool isShowStarterpack = false;
        private bool isShowLastChanceStarterpack = false;
        private bool isStarterpackActive = false;
        private bool canShowLastChancePack = false;

        /// <summary>
        /// Holds one time per world, indexed by (int)WorldType. The constructor sizes it to three,
        /// so a WorldType value of 3 or more throws IndexOutOfRangeException.
        /// </summary>
        private long[] _extraDoubleGoldTimes;
        private int rewardedState = 0;
        public readonly List<PlayerAchievementData> Achievements = new List<PlayerAchievementData>();

        /// <summary>
        /// Public field behind AudioEnabled; writing it directly skips the property's dirty check.
        /// </summary>
        public bool audioEnabled = true;
        private bool musicEnabled = true;
        private bool localNotifications = true;

        private double _playerSoftCurrency;
        /// <summary>
        /// Starts true, so a freshly built instance counts as changed until IsDirty is set false.
        /// </summary>
        private bool _isDirty = true;
        private bool _purchasedDropIncreaseBooster = false;
        private bool _purchasedDropIncrease4XBooster = false;
        private bool _purchasedMoreMysteryBooster = false;
        private bool _purchasedMoreMysteryBooster75 = false;
        private bool _purchasedBetterCratesBooster = false;
        private BetterCrateType _betterCrateType = BetterCrateType.TYPE_0;
        public bool IsLastWinterData;

        private long _rewardedVideoTime = 0;
        private bool _hasGiftBefore = false;
        private bool _purchasedStarterpack = false;
        private bool _purchasedCityPack = false;
        private bool _purchasedMayorOffer = false;

        private double _playerHardCurrency = 0;
        private double _totalThirdWorldCurrency;

        private int _experience;
        private long _mysteryBoxTime;
        private int _prestigeTutorial = 0;

        public PlayerData()
        {
            _extraDoubleGoldTimes = new long[3];
        }

        /// <summary>
        /// Marks dirty only when the change is larger than Tolerance, then stores the value either
        /// way. A repeated write never clears the flag, and a sub-tolerance drift is stored without
        /// marking dirty.
        /// </summary>
        public double PlayerSoftCurrency
        {
            get => _playerSoftCurrency;
            set
            {
                if (Math.Abs(_playerSoftCurrency - value) > Tolerance)
                {
                    IsDirty = true;
                }

                _playerSoftCurrency = value;
            }
        }

        public bool IsDirty
        {
            get => _isDirty;
            // Every write to this flag inside this class sets it true; only outside code can clear
            // it.
            set => _isDirty = value;
        }

        public double PlayerHardCurrency
        {
            get => _playerHardCurrency;
            set
            {
                if (Math.Abs(_playerHardCurrency - value) > Tolerance)
                {
                    IsDirty = true;
                }

                _playerHardCurrency = value;
            }
        }

        public int Experience
        {
            get => _experience;
            set
            {
                if (_experience != value)
                {
                    IsDirty = true;
                }

                _experience = value;
            }
        }

        public long MysteryBoxTime
        {
            get => _mysteryBoxTime;
            set
            {
                if (_mysteryBoxTime != value)
                {
                    IsDirty = true;
                }

                _mysteryBoxTime = value;
            }
        }

        public int PrestigeTutorial
        {
            get => _prestigeTutorial;
            set
            {
                if (_prestigeTutorial != value)
                {
                    IsDirty = true;
                }

                _prestigeTutorial = value;
                // Caps the stored value at 3 after the dirty check, so setting 5 while it holds 3
                // still marks dirty and then stores 3. Negative values are kept as given.
                if (_prestigeTutorial > 3)
                {
                    _prestigeTutorial = 3;
                }
            }
        }

        public bool PurchasedDropIncreaseBooster
        {
            get => _purchasedDropIncreaseBooster;
            set
            {
                if (_purchasedDropIncreaseBooster != value)
                {
                    IsDirty = true;
                }

                _purchasedDropIncreaseBooster = value;
            }
        }

        public bool PurchasedDropIncrease4XBooster
        {
            get => _purchasedDropIncrease4XBooster;
            set
            {
                if (_purchasedDropIncrease4XBooster != value)
                {
                    IsDirty = true;
                }

                _purchasedDropIncrease4XBooster = value;
            }
        }

        public bool PurchasedMoreMysteryBooster
        {
            get => _purchasedMoreMysteryBooster;
            set
            {
                if (_purchasedMoreMysteryBooster != value)
                {
                    IsDirty = true;
                }

                _purchasedMoreMysteryBooster = value;
            }
        }

        public bool PurchasedMoreMysteryBooster75
        {
            get => _purchasedMoreMysteryBooster75;
            set
            {
                if (_purchasedMoreMysteryBooster75 != value)
                {
                    IsDirty = true;
                }

                _purchasedMoreMysteryBooster75 = value;
            }
        }

        public bool PurchasedStarterpack
        {
            get => _purchasedStarterpack;
            set
            {
                if (_purchasedStarterpack != value)
                {
                    IsDirty = true;
                }

                _purchasedStarterpack = value;
            }
        }

        public bool PurchasedCityPack
        {
            get => _purchasedCityPack;
            set
            {
                if (_purchasedCityPack != value)
                {
                    IsDirty = true;
                }

                _purchasedCityPack = value;
            }
        }

        public bool PurchasedMayorOffer
        {
            get => _purchasedMayorOffer;
            set
            {
                if (_purchasedMayorOffer != value)
                {
                    IsDirty = true;
                }

                _purchasedMayorOffer = value;
            }
        }

        public BetterCrateType BetterCrateType
        {
            get => _betterCrateType;
            set
            {
                if (_betterCrateType != value)
                {
                    IsDirty = true;
                }

                _betterCrateType = value;
            }
        }

        public bool PurchasedBetterCratesBooster
        {
            get => _purchasedBetterCratesBooster;
            set
            {
                if (_purchasedBetterCratesBooster != value)
                {
                    IsDirty = true;
                }

                _purchasedBetterCratesBooster = value;
            }
        }

        public long RewardedVideoTime
        {
            get => _rewardedVideoTime;
            set
            {
                if (_rewardedVideoTime != value)
                {
                    IsDirty = true;
                }

                _rewardedVideoTime = value;
            }
        }

        public bool HasGiftBefore
        {
            get => _hasGiftBefore;
            set
            {
                if (_hasGiftBefore != value)
                {
                    IsDirty = true;
                }

                _hasGiftBefore = value;
            }
        }

        /// <summary>
        /// Auto-property, so writing it does not mark the data dirty.
        /// </summary>
        public long PartyEndTime { get; set; } = 0;

        public bool MusicEnabled
        {
            get => musicEnabled;
            set
            {
                if (musicEnabled != value)
                {
                    IsDirty = true;
                }

                musicEnabled = value;
            }
        }

        public bool AudioEnabled
        {
            get => audioEnabled;
            set
            {
                if (audioEnabled != value)
                {
                    IsDirty = true;
                }

                audioEnabled = value;
            }
        }

        public bool LocalNotifications
        {
            get => localNotifications;
            set
            {
                if (localNotifications != value)
                {
                    IsDirty = true;
                }

                localNotifications = value;
            }
        }

        public bool IsAskForLocalNotification
        {
            get => isAskForLocalNotification;
            set
            {
                if (isAskForLocalNotification != value)
                {
                    IsDirty = true;
                }

                isAskForLocalNotification = value;
            }
        }

        public bool IsShowStarterpack
        {
            get => isShowStarterpack;
            set
            {
                if (isShowStarterpack != value)
                {
                    IsDirty = true;
                }

                isShowStarterpack = value;
            }
        }

        public bool IsShowLastChanceStarterpack
        {
            get => isShowLastChanceStarterpack;
            set
            {
                if (isShowLastChanceStarterpack != value)
                {
                    IsDirty = true;
                }

                isShowLastChanceStarterpack = value;
            }
        }

        public bool CanShowLastChancePack
        {
            get => canShowLastChancePack;
            set
            {
                if (canShowLastChancePack != value)
                {
                    IsDirty = true;
                }

                canShowLastChancePack = value;
            }
        }

        public bool IsStarterpackActive
        {
            get => isStarterpackActive;
            set
            {
                if (isStarterpackActive != value)
                {
                    IsDirty = true;
                }

                isStarterpackActive = value;
            }
        }

        public int RewardedState
        {
            get => rewardedState;
            set
            {
                if (rewardedState != value)
                {
                    IsDirty = true;
                }

                rewardedState = value;
            }
        }


        public double TotalThirdWorldCurrency
        {
            get => _totalThirdWorldCurrency;
            set
            {
                // Uses its own threshold of 1e-7 rather than Tolerance.
                Double delta = 0.0000001;
                if (Math.Abs(_totalThirdWorldCurrency - value) > delta)
                {
                    IsDirty = true;
                }

                _totalThirdWorldCurrency = value;
            }
        }

        /// <summary>
        /// Raised only by IncreasePlayerCurrency, with the world and its new balance;
        /// SetPlayerCurrency does not raise it.
        /// </summary>
        public event CurrencyChanged CurrencyChangedEvent;

        /// <summary>
        /// Marks dirty on every call, even when the stored time is unchanged.
        /// </summary>
        public void SetExtraDoubleGoldTime(WorldType worldType, long time)
        {
            _extraDoubleGoldTimes[(int) worldType] = time;
            IsDirty = true;
        }

        public long GetExtraDoubleGoldTime(WorldType worldType)
        {
            return _extraDoubleGoldTimes[(int) worldType];
        }

        /// <summary>
        /// Snapshots the entity, then stores the record in the world's NewWorldData list and, for
        /// the first world, also in playerBuildings. The entity must have a world component, which
        /// is read here without a has-check even though the PlayerBuilding constructor tolerates
        /// its absence.
        /// </summary>
        public void AddPlayerBuilding(Entitas.Entity building)
        {
            var worldType = building.world.WorldType;
            PlayerBuilding newBuilding = new PlayerBuilding(building);
            if (worldType == WorldType.First && !playerBuildings.Contains(newBuilding))
                playerBuildings.Add(newBuilding);
            if (!NewWorldData[(int) worldType].Buildings.Contains(newBuilding))
            {
                NewWorldData[(int) worldType].Buildings.Add(newBuilding);
                // Subscribing before SyncronizeBuilding means the party and freeze values it
                // copies already count as changes that set IsDirty.
                newBuilding.PropertyChanged += ProperyChanged;
                SyncronizeBuilding(building, newBuilding);
                IsDirty = true;
            }

            // Runs whether or not the record was added above.
            CheckForMetropols(newBuilding);
        }

        /// <summary>
        /// Copies party and freeze state that the PlayerBuilding constructor does not read. Each
        /// component is optional and is skipped when absent.
        /// </summary>
        private void SyncronizeBuilding(Entitas.Entity entity, PlayerBuilding building)
        {
            if (entity.hasPartyHouse)
            {
                building.HavingFun = entity.partyHouse.HavingFun;
            }

            if (entity.hasFrozenHouse)
            {
                building.FreezeCooldown = entity.frozenHouse.CoolDownTime;
                building.FreezeBegin = entity.frozenHouse.BeginTime;
                building.FreezeEnd = entity.frozenHouse.EndTime;
            }
        }

        /// <summary>
        /// Reports one unit of Having achievement progress for the record's world when its
        /// BuildingId is exactly residential_39; a null id simply fails the comparison.
        /// </summary>
        void CheckForMetropols(PlayerBuilding building)
        {
            if (building.BuildingId == "residential_39")
            {
                AchievementManager.Instance.Update(AchievementType.Having, building.WorldType, 1, "native");
            }
        }

        public double GetPlayerCurrency(WorldType type)
        {
            return NewWorldData[(int) type].Currency;
        }

        public void SetPlayerCurrency(double value, WorldType type)
        {
            // Only the first world mirrors its balance into PlayerSoftCurrency; every world's
            // balance goes to its NewWorldData entry.
            if (type == WorldType.First)
                PlayerSoftCurrency = value;
            NewWorldData[(int) type].Currency = value;
        }

        /// <summary>
        /// Adds a delta, which may be negative, to the world's balance and raises
        /// CurrencyChangedEvent with the new total.
        /// </summary>
        public void IncreasePlayerCurrency(double value, WorldType type)
        {
            if (type == WorldType.First)
                PlayerSoftCurrency += value;
            // The third-world lifetime total counts only gains. It writes the field directly, so
            // this step alone does not set IsDirty. Adding 50 and then -20 to the third world
            // raises the total by 50 and the balance by 30.
            if (value > 0 && type == WorldType.Third)
            {
                _totalThirdWorldCurrency += value;
            }

            NewWorldData[(int) type].Currency += value;
            OnCurrencyChangedEvent(type, NewWorldData[(int) type].Currency);
        }

        public void SetExperience(int value, WorldType type)
        {
            if (type == WorldType.First)
                Experience = value;
            NewWorldData[(int) type].Exp = value;
        }

        /// <summary>
        /// Adds to the world's experience, mirroring into Experience for the first world. Unless
        /// isForced is set, the delta is also reported to the Experience achievement.
        /// </summary>
        public void IncreaseExperience(int value, WorldType type, bool isForced = false)
        {
            if (type == WorldType.First)
                Experience += value;
            NewWorldData[(int) type].Exp += value;
            
            if (!isForced)
            {
                AchievementManager.Instance.Update(AchievementType.Experience, type, value, "native");
            }
        }

        public int GetExperience(WorldType type)
        {
            return NewWorldData[(int) type].Exp;
        }

        /// <summary>
        /// Only the second world is checked; any other world returns false. The result is true as
        /// soon as one record with a BuildingId has IsMaxLevel set.
        /// </summary>
        public bool HasMaxLevelBuilding(WorldType worldType)
        {
            if (worldType == WorldType.Second)
            {
                var buildingDatas = NewWorldData[(int) worldType].Buildings;
                foreach (var building in buildingDatas)
                {
                    // Records without an id, such as those made from crate entities, are skipped.
                    if (building.BuildingId == null)
                    {
                        continue;
                    }
                    
                    if (building.IsMaxLevel)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shared handler for building records and winter event data. Sender and arguments are
        /// ignored because any change just sets the dirty flag.
        /// </summary>
        public void ProperyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        protected virtual void OnCurrencyChangedEvent(WorldType worldType, double currency)
        {
            // Reads the delegate once into a local, so the null check and the call see the same
            // subscriber list.
            CurrencyChanged handler = CurrencyChangedEvent;
            handler?.Invoke(worldType, currency);
        }

        /// <summary>
        /// Replaces any existing WinterEventData with a fresh instance and subscribes
        /// ProperyChanged to it, so later changes inside it mark this data dirty. Creating it does
        /// not set IsDirty by itself.
        /// </summary>
        public void AddWinterEvent()
        {
            Debug.Log("----)))) Winter event is added");
            WinterEventData = new WinterEventData();
            WinterEventData.PropertyChanged += ProperyChanged;
        }
    }

}
