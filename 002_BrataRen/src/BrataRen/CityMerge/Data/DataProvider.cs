/*
 * Every read goes through GetSingleData, which keeps one deserialized object per resource path and
 * prefers a saved copy in the data store over the bundled json under Resources. The player's
 * progress is a single cached PlayerData object that the getters and setters change in place. Only
 * PersistPlayerData or PersistData writes it back to the store, so a change that only sets IsDirty
 * waits for a later save. Levels, grid rings and camera framing come from the shared experience
 * table and from each land's GameConfig, picked by WorldType. RegisterProvider must supply the
 * data store before anything is saved or before the ad and special-building flags are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// The experience a level needs, counted from the start of the land: entry n is the total
    /// experience of level n.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Read by GetPlayerLevel as ascending thresholds: with [0, 100, 250], 120 experience is
        /// level 1 and 300 is level 2, the last entry.
        /// </summary>
        public List<int> experienceRequired;
    }

    /// <summary>
    /// Reads the bundled json files into objects and caches them; the player's save is read from
    /// and written to the data store. Holds the rules of experience and levels, currencies, the
    /// building catalogue and its purchases, and mystery boxes.
    /// </summary>
    public class DataProvider : IProvider, IHasOPDependency<IDataStore>
    {
        public const string PLAYER_DATA_PATH = "Data/defaultPlayerData";
        public const string ACHIEVEMENTS_PATH = "Data/achievements";
        private const string BUILDING_DATA_PATH = "Data/Buildings/building_data";
        /// <summary>
        /// Both keys are plain booleans in the data store beside the player save, so
        /// ClearPlayerData leaves them untouched.
        /// </summary>
        private const string REMOVE_ADS_KEY = "RemoveAds";
        private const string SPECIAL_BUILDING_KEY = "CanSpawnSpecialBuilding";

        public const string CRATE_NORMAL_RESIDENTIAL_ID = "crate_residential";
        public const string CRATE_NORMAL_RESIDENTIAL_ID2 = "crate_residential_2";
        public const string CRATE_NORMAL_RESIDENTIAL_ID3 = "crate_residential_3";
        public const string CRATE_NORMAL_RESIDENTIAL_ID4 = "crate_residential_4";
        public const string CRATE_NORMAL_RESIDENTIAL_ID5 = "crate_residential_5";
        public const string CRATE_NORMAL_RESIDENTIAL_ID6 = "crate_residential_6";
        public const string CRATE_NORMAL_RESIDENTIAL_ID7 = "crate_residential_7";
        public const string CRATE_NORMAL_RESIDENTIAL_SUNSET_ID = "crate_sunset";
        public const string CRATE_NORMAL_RESIDENTIAL_WINTER_ID = "crate_winter";
        /// <summary>
        /// RollForMysteryBox uses the _2 or _75 box data in place of the caller's id when the
        /// matching booster has been bought.
        /// </summary>
        public const string MYSTERY_BOX_SPAWN_ID = "mystery_box";
        public const string MYSTERY_BOX_SPAWN_ID2 = "mystery_box_2";
        public const string MYSTERY_BOX_SPAWN_ID75 = "mystery_box_75";
        public const string GIFT_BOX_SHOP_ID = "gift_box";

        /// <summary>
        /// Raised with the old and the new real level when experience moves a land to another level.
        /// </summary>
        public event Action<int, int, WorldType> PlayerLevelChangeHandler;

        /// <summary>
        /// The navigation screen registers itself here when it starts.
        /// </summary>
        public UI.MergeCityNavigationController NavigationController { get; set; }

        /// <summary>
        /// Keyed by resource path. Callers get the cached instance itself, so edits to a returned
        /// object show up in later reads and are what PersistData serializes.
        /// </summary>
        private readonly Dictionary<string, object> cache = new Dictionary<string, object>();
        /// <summary>
        /// Set only by RegisterProvider. GetSingleData works while it is null, but the save, clear
        /// and flag methods call it with no check.
        /// </summary>
        private IDataStore dataStore;

        /// <summary>
        /// The lifecycle hooks are empty; data loads lazily on first access.
        /// </summary>
        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void RegisterProvider(IDataStore provider)
        {
            dataStore = provider;
        }

        private PlayerData PlayerData
        {
            // Goes through the cache on every access, so after the first load every caller shares
            // one object.
            get { return GetSingleData<PlayerData>(PLAYER_DATA_PATH); }
        }

        private GameConfig GetConfig(WorldType world)
        {
            // Any land other than First or Second reads the third config path.
            return GetSingleData<GameConfig>(world == WorldType.First ? "Data/gameConfig"
                : world == WorldType.Second ? "Data/second_world_data" : "Data/third_world_data");
        }

        #region Data access

        /// <summary>
        /// The object stored under path: a value set by OverrideData, else the saved copy in the
        /// data store, else the bundled json file; fallback when there is none.
        /// </summary>
        public T GetSingleData<T>(string path = PLAYER_DATA_PATH, object fallback = null)
        {
            // A fallback or default result is not cached, so a later call looks in the store and
            // Resources again.
            object data;
            if (!cache.TryGetValue(path, out data))
            {
                string json = dataStore != null && dataStore.HasKey(path) ? dataStore.GetString(path) : null;
                if (json == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>(path);
                    json = asset != null ? asset.text : null;
                }
                if (json == null)
                {
                    return fallback == null ? default(T) : (T) fallback;
                }
                // A deserialized null is cached as well and comes back as default(T) from then on.
                data = JsonConvert.DeserializeObject<T>(json);
                cache[path] = data;
            }
            return (T) data;
        }

        /// <summary>
        /// Which sound file each audio event plays.
        /// </summary>
        public AudioEventMapData GetAudioEventMap()
        {
            return GetSingleData<AudioEventMapData>("Data/audio_event_map");
        }

        /// <summary>
        /// Replaces the object under path for this run without saving it.
        /// </summary>
        public void OverrideData(string path, object data)
        {
            cache[path] = data;
        }

        /// <summary>
        /// Updates the cache first, so reads see the object even before the store finishes writing.
        /// The final true is passed straight to the data store's SetString.
        /// </summary>
        public void PersistData(string path, object data)
        {
            cache[path] = data;
            dataStore.SetString(path, JsonConvert.SerializeObject(data), true);
        }

        /// <summary>
        /// Does nothing when the path was never loaded or overridden, since there is nothing in
        /// memory to write.
        /// </summary>
        public void PersistSingleData<T>(string path)
        {
            object data;
            if (cache.TryGetValue(path, out data))
            {
                PersistData(path, (T) data);
            }
        }

        public void PersistPlayerData()
        {
            PersistSingleData<PlayerData>(PLAYER_DATA_PATH);
            // PlayerData resolves to the same cached object just saved, so this clears the flag on
            // what was written.
            PlayerData.IsDirty = false;
        }

        /// <summary>
        /// Drops the saved player data, so the next read starts from the bundled default.
        /// </summary>
        public void ClearPlayerData()
        {
            // Both the cache entry and the stored copy must go. Otherwise the next read would
            // return the old object from memory or from the store instead of the bundled default.
            cache.Remove(PLAYER_DATA_PATH);
            dataStore.Remove(PLAYER_DATA_PATH);
            dataStore.PersistData();
        }

        #endregion

        #region Progress

        private List<int> ExperienceTable
        {
            // One table serves every land; the world argument of the level methods only selects
            // whose experience is read.
            get { return GetSingleData<LevelData>("Data/levels").experienceRequired; }
        }

        /// <summary>
        /// The level of the land counted from 0.
        /// </summary>
        public int GetPlayerLevel(WorldType world)
        {
            int experience = PlayerData.GetExperience(world);
            List<int> table = ExperienceTable;
            int level = 0;
            // Stops at the last entry, so experience beyond the top threshold keeps the last level
            // instead of running past the table.
            while (level + 1 < table.Count && experience >= table[level + 1])
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// The level as the player sees it, counted from 1.
        /// </summary>
        public int GetRealPlayerLevel(WorldType world)
        {
            return GetPlayerLevel(world) + 1;
        }

        public int GetExperienceRequired(int level, WorldType world)
        {
            // The level is clamped into the table, so -1 gives entry 0 and a level past the end
            // gives the last threshold.
            List<int> table = ExperienceTable;
            return table[Mathf.Clamp(level, 0, table.Count - 1)];
        }

        public bool HasReachedMaxLevel(WorldType world)
        {
            // With a four-entry table, the last level is 3 and counts as reached once
            // GetPlayerLevel returns 3.
            return GetPlayerLevel(world) >= ExperienceTable.Count - 1;
        }

        public void GainExperience(int amount, WorldType world)
        {
            // Levels are taken before and after the gain. A gain that crosses several thresholds
            // raises one event carrying the two ends, for example 2 and 4.
            int oldLevel = GetRealPlayerLevel(world);
            PlayerData.IncreaseExperience(amount, world);
            // The GameDataContext total is updated before the level event, so listeners already
            // see the new experience.
            GameDataContext.Instance.SetCurrPlayerExperience(PlayerData.GetExperience(world), world);
            int newLevel = GetRealPlayerLevel(world);
            if (newLevel != oldLevel && PlayerLevelChangeHandler != null)
            {
                PlayerLevelChangeHandler(oldLevel, newLevel, world);
            }
        }

        /// <summary>
        /// The highest level of the buildings on the land's board.
        /// </summary>
        public int GetActiveMaxBuildingLevel(WorldType world)
        {
            List<PlayerBuilding> buildings = PlayerData.NewWorldData[(int) world].Buildings;
            // Crates are skipped, and an empty board gives 0 instead of the exception Max would
            // throw on an empty sequence.
            return buildings.Where(b => !b.IsCrate).Select(b => b.Level).DefaultIfEmpty(0).Max();
        }

        #endregion

        #region Currency

        public void AddSoftCurrency(double amount, WorldType world)
        {
            // Changes the cached save only; nothing is written to the store here.
            PlayerData.IncreasePlayerCurrency(amount, world);
            GameDataContext.Instance.SetCurrPlayerSoftCurrency(PlayerData.GetPlayerCurrency(world), world);
        }

        public double GetPlayerSoftCurrency(WorldType world)
        {
            return PlayerData.GetPlayerCurrency(world);
        }

        public void SetPlayerSoftCurrency(double amount)
        {
            // Always sets the First land's balance, whatever land is active.
            PlayerData.SetPlayerCurrency(amount, WorldType.First);
            GameDataContext.Instance.SetCurrPlayerSoftCurrency(amount, WorldType.First);
        }

        public double GetPlayerHardCurrency()
        {
            return PlayerData.PlayerHardCurrency;
        }

        /// <summary>
        /// Unlike SpendHardCurrency this does not save; the value goes out with the next
        /// PersistPlayerData.
        /// </summary>
        public void SetPlayerHardCurrency(double amount)
        {
            PlayerData.PlayerHardCurrency = amount;
        }

        public bool HasHardCurrency(int amount)
        {
            return PlayerData.PlayerHardCurrency >= amount;
        }

        /// <summary>
        /// Takes the amount when the player has it; false and nothing taken otherwise.
        /// </summary>
        public bool SpendHardCurrency(int amount)
        {
            // Checked first, so a failed spend changes nothing and saves nothing.
            if (!HasHardCurrency(amount))
            {
                return false;
            }
            // Saved at once, so a spend survives even if the game stops before the next periodic
            // save.
            PlayerData.PlayerHardCurrency -= amount;
            PersistPlayerData();
            return true;
        }

        #endregion

        #region Catalogue and shop

        private List<BuildingVO> Buildings
        {
            get { return GetSingleData<BuildingData>(BUILDING_DATA_PATH).buildingData; }
        }

        public BuildingVO GetBuildingById(string id)
        {
            // Returns null for an unknown id, and callers that dereference the result depend on
            // the id being in the catalogue.
            return Buildings.Find(b => b.id == id);
        }

        /// <summary>
        /// With capAtMaxLevel, a level above the land's last one gives its last building.
        /// </summary>
        public BuildingVO GetBuildingDataByTypeAndLevel(BuildingType type, WorldType world, int level, bool capAtMaxLevel = true)
        {
            // Only the requested land's entries count. An exact level match wins, and null comes
            // back when there is none and capAtMaxLevel is false.
            List<BuildingVO> ofType = Buildings.FindAll(b => b.buildingType == type && b.worldType == world);
            BuildingVO found = ofType.Find(b => b.level == level);
            if (found == null && capAtMaxLevel && ofType.Count > 0)
            {
                // With levels 1 to 5, a request for 7 gives level 5. If every level of the type is
                // above the request, Last finds no match and throws.
                found = ofType.OrderBy(b => b.level).Last(b => b.level <= level);
            }
            return found;
        }

        /// <summary>
        /// A new building entity of the type and level.
        /// </summary>
        public Entitas.Entity GetBuildingByTypeAndLevel(BuildingType type, WorldType world, int level, bool wasPurchased)
        {
            BuildingVO building = GetBuildingDataByTypeAndLevel(type, world, level);
            // The entity is created in the shared game pool and filled from the catalogue entry,
            // carrying the purchase flag.
            return building.AddBuildingProperties(Entitas.Pools.sharedInstance.game.CreateEntity(), wasPurchased);
        }

        public CrateVO GetCrateDataById(string crateId)
        {
            return GetSingleData<CrateData>("Data/crate_data").root.Find(c => c.id == crateId);
        }

        public PlayerBuilding GetPlayerBuilding(string buildingId, WorldType world)
        {
            // Finds the first building on the land's board with the id, or null.
            return PlayerData.NewWorldData[(int) world].Buildings.Find(b => b.BuildingId == buildingId);
        }

        public List<BuildingVO> GetAllPurchasableBuildingsOfType(BuildingType type)
        {
            // Uses whichever land is active when called.
            return GetAllPurchasableBuildingsOfType(type, World.ActiveWorld);
        }

        /// <summary>
        /// The land's buildings of the type, lowest level first.
        /// </summary>
        public List<BuildingVO> GetAllPurchasableBuildingsOfType(BuildingType type, WorldType world)
        {
            return Buildings.FindAll(b => b.buildingType == type && b.worldType == world).OrderBy(b => b.level).ToList();
        }

        /// <summary>
        /// The base cost, raised by the increase for each earlier purchase of the building.
        /// </summary>
        public float GetPurchaseCostOfBuildingId(string id)
        {
            BuildingVO building = GetBuildingById(id);
            int purchases;
            // TryGetValue leaves purchases at 0 for a building never bought. Base 100 with an
            // increase of 50 after 2 purchases costs 200.
            PlayerData.buildingPurchaseCount.TryGetValue(id, out purchases);
            return building.baseUpgradeCost + building.upgradeCostIncreasePerPurchase * purchases;
        }

        /// <summary>
        /// A building can be bought once the building its condition names has been discovered.
        /// </summary>
        public bool HasMetPurchaseConditionForBuildingId(string id)
        {
            string condition = GetBuildingById(id).purchaseUnlockCondition;
            // An empty condition means no requirement. Otherwise the named building must be in
            // unlockedBuildingIds.
            return string.IsNullOrEmpty(condition) || IsBuildingUnlocked(condition);
        }

        public bool IsBuildingUnlocked(string id)
        {
            return PlayerData.unlockedBuildingIds.Contains(id);
        }

        public bool CanPurchaseAnyBuilding()
        {
            double currency = GetPlayerSoftCurrency(World.ActiveWorld);
            // A building counts only if discovered, its condition is met and its cost is above
            // zero and affordable. A free entry never makes this true.
            return Buildings.Any(b => b.worldType == World.ActiveWorld && IsBuildingUnlocked(b.id)
                                      && HasMetPurchaseConditionForBuildingId(b.id)
                                      && GetPurchaseCostOfBuildingId(b.id) > 0
                                      && GetPurchaseCostOfBuildingId(b.id) <= currency);
        }

        /// <summary>
        /// Records a discovered building; true when it is new.
        /// </summary>
        public bool AddUnlockedBuilding(string id, WorldType world)
        {
            // Returning early keeps the id list free of duplicates and avoids a needless save.
            if (IsBuildingUnlocked(id))
            {
                return false;
            }
            PlayerData.unlockedBuildingIds.Add(id);
            PlayerData.IsDirty = true;
            PersistPlayerData();
            return true;
        }

        /// <summary>
        /// Clears the cached list and marks it dirty without saving, so the store keeps the old
        /// list until the next PersistPlayerData.
        /// </summary>
        public void RemoveAllUnlockedBuildings()
        {
            PlayerData.unlockedBuildingIds.Clear();
            PlayerData.IsDirty = true;
        }

        public void RemoveAllPurchasedBuildings()
        {
            PlayerData.buildingPurchaseCount.Clear();
            PlayerData.IsDirty = true;
        }

        /// <summary>
        /// Goes through AddUnlockedBuilding for every land's entries of the type, so each new id
        /// causes its own save.
        /// </summary>
        public void UnlockAllBuildingsOfType(BuildingType type)
        {
            foreach (BuildingVO building in Buildings.FindAll(b => b.buildingType == type))
            {
                AddUnlockedBuilding(building.id, building.worldType);
            }
        }

        public void UnlockAllBuildingsOfAllTypes()
        {
            // Enum.GetValues yields each declared BuildingType value once.
            foreach (BuildingType type in Enum.GetValues(typeof(BuildingType)))
            {
                UnlockAllBuildingsOfType(type);
            }
        }

        public PriceCurrency GetItemCurrencyType(string id)
        {
            // Looks up the shop entry by id; an id missing from the shop data gives null, and
            // reading its price then throws.
            return GetSingleData<StoreData>("Data/shop_data").root.Find(item => item.id == id).priceCurrency;
        }

        #endregion

        #region Mystery and gift boxes

        public MysteryBoxData GetMysteryBoxDataOfType(string id)
        {
            return GetSingleData<MysteryBoxDataRoot>("Data/mystery_box_data").mysteryBoxData.Find(m => m.id == id);
        }

        /// <summary>
        /// True with the spawn chance, in percent, of the box that was bought, else of the given one.
        /// </summary>
        public bool RollForMysteryBox(string id, WorldType world)
        {
            // The _75 box outranks the _2 box, and the caller's id is used only when neither
            // booster was bought.
            string bought = HasPurchasedMoreMystery75() ? MYSTERY_BOX_SPAWN_ID75 : HasPurchasedMoreMystery() ? MYSTERY_BOX_SPAWN_ID2 : id;
            // A spawnChance of 30 means a uniform roll below 30 out of 100 succeeds.
            return UnityEngine.Random.Range(0f, 100f) < GetMysteryBoxDataOfType(bought).spawnChance;
        }

        /// <summary>
        /// A building of the box for the land, other than the one the last spin gave.
        /// </summary>
        public string ChooseRandomBuildingFromMysteryBox(string crateId, string previousId, WorldType world)
        {
            // Box ids are stored without a land prefix. On Second, a box listing a, b, c yields
            // sunset_a, sunset_b, sunset_c.
            List<string> ids = GetMysteryBoxDataOfType(crateId).buildingIds.Select(id => LandBuildingId(id, world)).ToList();
            if (ids.Count > 1)
            {
                // The last result is removed only when another choice would remain, so a
                // single-building box may repeat. Removing an id that is not in the list changes
                // nothing.
                ids.Remove(previousId);
            }
            // The integer Range excludes its upper bound, so every remaining index can come up.
            return ids[UnityEngine.Random.Range(0, ids.Count)];
        }

        private static string LandBuildingId(string id, WorldType world)
        {
            return world == WorldType.Second ? "sunset_" + id : world == WorldType.Third ? "winter_" + id : id;
        }

        /// <summary>
        /// The box's last building is its best.
        /// </summary>
        public bool IsChosenMaxBuildingFromMysteryBox(string crateId, string buildingId)
        {
            // Compares with the unprefixed id and with any prefixed form, so sunset_x and winter_x
            // also match a box whose last id is x.
            string best = GetMysteryBoxDataOfType(crateId).buildingIds.Last();
            return buildingId == best || buildingId.EndsWith("_" + best);
        }

        public int GetMysteryBoxRespinCost(string crateId)
        {
            return GetMysteryBoxDataOfType(crateId).respinCost;
        }

        public DateTime GetPlayerMysteryBoxTime(WorldType world)
        {
            // Stored as ticks in the land's save entry, with no time zone kept.
            return new DateTime(PlayerData.NewWorldData[(int) world].MysteryBoxTime);
        }

        public void SetPlayerMysteryBoxTime(DateTime time, WorldType world)
        {
            // Marks the save dirty but does not persist; the time reaches the store with the next
            // PersistPlayerData.
            PlayerData.NewWorldData[(int) world].MysteryBoxTime = time.Ticks;
            PlayerData.IsDirty = true;
        }

        #endregion

        #region Purchases

        public bool HasPurchasedDropIncrease()
        {
            return PlayerData.PurchasedDropIncreaseBooster;
        }

        public void SetPurchasedDropIncrease(bool value)
        {
            PlayerData.PurchasedDropIncreaseBooster = value;
            PersistPlayerData();
        }

        public bool HasPurchasedDropIncrease4X()
        {
            return PlayerData.PurchasedDropIncrease4XBooster;
        }

        public void SetPurchasedDropIncrease4X(bool value)
        {
            PlayerData.PurchasedDropIncrease4XBooster = value;
            PersistPlayerData();
        }

        public bool HasPurchasedMoreMystery()
        {
            return PlayerData.PurchasedMoreMysteryBooster;
        }

        public bool HasPurchasedMoreMystery75()
        {
            return PlayerData.PurchasedMoreMysteryBooster75;
        }

        public void SetPurchasedMoreMystery75(bool value)
        {
            PlayerData.PurchasedMoreMysteryBooster75 = value;
            PersistPlayerData();
        }

        public bool HasPurchasedTierTwoBetterCratesIncrease()
        {
            // These checks test equality, so each is true only for the exact tier bought, not for
            // lower tiers.
            return PlayerData.BetterCrateType == BetterCrateType.TierTwo;
        }

        public bool HasPurchasedTierThreeBetterCratesIncrease()
        {
            return PlayerData.BetterCrateType == BetterCrateType.TierThree;
        }

        public bool HasPurchasedTierFourBetterCratesIncrease()
        {
            return PlayerData.BetterCrateType == BetterCrateType.TierFour;
        }

        public bool HasPurchasedTierFiveBetterCratesIncrease()
        {
            return PlayerData.BetterCrateType == BetterCrateType.TierFive;
        }

        public bool HasPurchasedTierSixBetterCratesIncrease()
        {
            return PlayerData.BetterCrateType == BetterCrateType.TierSix;
        }

        public bool HasPurchasedTierSevenBetterCratesIncrease()
        {
            return PlayerData.BetterCrateType == BetterCrateType.TierSeven;
        }

        /// <summary>
        /// Both drop increases and the better mystery box.
        /// </summary>
        public bool HasPurchasedAllBoosters()
        {
            // HasPurchasedMoreMystery, the _2 booster, is not part of this test.
            return HasPurchasedDropIncrease() && HasPurchasedDropIncrease4X() && HasPurchasedMoreMystery75();
        }

        public bool HasPurchasedStarterpack()
        {
            return PlayerData.PurchasedStarterpack;
        }

        public void SetPurchasedStarterpack(bool value)
        {
            PlayerData.PurchasedStarterpack = value;
            PersistPlayerData();
        }

        public bool HasPurchasedCityPack()
        {
            return PlayerData.PurchasedCityPack;
        }

        public void SetPurchasedCityPack(bool value)
        {
            PlayerData.PurchasedCityPack = value;
            PersistPlayerData();
        }

        public bool HasPurchasedMayorOffer()
        {
            return PlayerData.PurchasedMayorOffer;
        }

        public void SetPurchasedMayorOffer(bool value)
        {
            PlayerData.PurchasedMayorOffer = value;
            PersistPlayerData();
        }

        public void EnableRemoveAds()
        {
            // Lives in the data store, not in PlayerData, so it survives ClearPlayerData.
            dataStore.SetBool(REMOVE_ADS_KEY, true, true);
        }

        public bool IsRemoveAds()
        {
            return dataStore.GetBool(REMOVE_ADS_KEY, false);
        }

        #endregion

        #region Misc

        /// <summary>
        /// Seconds between two interstitials.
        /// </summary>
        public float GetCoolDownTime()
        {
            // Every land shares the First config's cooldown.
            return GetConfig(WorldType.First).interstitialCoolDownTime;
        }

        /// <summary>
        /// Half the height of the unlocked part of the land's grid, with a cell of margin.
        /// </summary>
        public float GetCameraSize(WorldType world)
        {
            GameConfig config = GetConfig(world);
            // Ring 2 with spacing 1 gives (2*2+2)*1/2 + 1 = 4, which is half of the six cells
            // across ring 2 plus one cell of margin.
            return (GetUnlockedRing(world) * 2 + 2) * config.cellSpacingFactor / 2f + config.cellSpacingFactor;
        }

        public float GetCameraXPosition(WorldType world)
        {
            GameConfig config = GetConfig(world);
            // The centre of the full grid, not of its open part. Start -2, five columns and
            // spacing 1 give -2 + 4*1/2 = 0.
            return config.gridStartPos.x + (config.gridSize.x - 1) * config.cellSpacingFactor / 2f;
        }

        public float GetCameraYPosition(WorldType world)
        {
            GameConfig config = GetConfig(world);
            return config.gridStartPos.y + (config.gridSize.y - 1) * config.cellSpacingFactor / 2f;
        }

        /// <summary>
        /// The grid opens ring by ring around its centre: ring 0 and 1 from the start, and one more
        /// ring every two levels.
        /// </summary>
        public int GetUnlockedRing(WorldType world)
        {
            GameConfig config = GetConfig(world);
            // Integer division. A 9-cell side gives a largest ring of 4, which reaches the edge
            // from the centre cell. WGridController.UnlockCells opens the cells within this ring.
            int maxRing = (Mathf.Max(config.gridSize.x, config.gridSize.y) - 1) / 2;
            // Level 0 gives ring 1, level 3 gives 1 + 1 = 2, and level 8 gives min(4, 5) = 4 on a
            // 9-cell grid.
            return Mathf.Min(maxRing, 1 + GetPlayerLevel(world) / 2);
        }

        public void SetTownSwitchBonus(WorldType world, bool value)
        {
            // Marks the save dirty only; nothing is written here.
            PlayerData.NewWorldData[(int) world].HasTownSwitchBonus = value;
            PlayerData.IsDirty = true;
        }

        public bool GetLocalNotificationsEnabled()
        {
            return PlayerData.LocalNotifications;
        }

        public bool GetIsAskForLocalNotification()
        {
            return PlayerData.IsAskForLocalNotification;
        }

        public bool GetCanSpawnSpecialBuilding()
        {
            // When the key was never stored, the First land's config decides the default.
            return dataStore.GetBool(SPECIAL_BUILDING_KEY, GetConfig(WorldType.First).spawnSpecialBuildings);
        }

        public void SetCanSpawnSpecialBuilding(bool value)
        {
            dataStore.SetBool(SPECIAL_BUILDING_KEY, value, true);
        }

        #endregion
    }
}
