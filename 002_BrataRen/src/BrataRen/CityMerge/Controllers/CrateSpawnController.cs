/*
 * Spawns building crates onto free grid cells of one world on a timer. Execute runs every frame:
 * when the TapUICrate flag is stored and the static Pause is off, it advances a counter against a
 * spawn interval that purchases shorten, and in the second world the faster-crates timer as well.
 * When the interval passes it calls SpawnWeightedCrate, which picks a building by weight or
 * purchased tier and a crate id by mystery roll and purchases; SpawnCrateAt then creates, drops
 * and counts the crate. For the active world it pushes the max-crates flag and the countdown to
 * the data context. Initialize must run before Execute.
 */
using System;
using Entitas;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using Game.Scripts.Controllers;
using UnityEngine;
using Animator = UnityEngine.Animator;

namespace BrataRen.CityMerge.Controllers
{
    public class CrateSpawnController : IInitializeSystem, IExecuteSystem
    {
        private DataProvider dataProvider;
        /// <summary>
        /// Comes from the world's own config, so the crate limit and spawn time can differ per
        /// world.
        /// </summary>
        private GameConfig gameConfig;
        private BuildingSpawning buildingSpawning;

        private readonly World _world;
        private readonly GameDataContext gameDataContext;
        private FasterCratesController _fasterCratesController;

        /// <summary>
        /// Static, so one flag halts spawning in every world at once.
        /// </summary>
        public static bool Pause = false;
        
        private IDataStore database;
        
        /// <summary>
        /// Seconds since the last spawn; SubtractTimeFromSpawnTime also pushes it forward.
        /// </summary>
        private float timeCounter;
        
        public CrateSpawnController(World world, GameDataContext gameDataContext, FasterCratesController fasterCratesController)
        {
            _world = world;
            this.gameDataContext = gameDataContext;
            _fasterCratesController = fasterCratesController;
        }

        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            database = ServiceLocator.Instance.GetService<IDataStore>();

            gameConfig = _world.WorldConfig;
            buildingSpawning = dataProvider.GetSingleData<BuildingSpawning>("Data/buildingSpawning");
            
            // Clears the countdown shown to the player until the first Execute sets it.
            gameDataContext.SetSpawnCrateTime(0, false);
        }

        public void Execute()
        {
            
            if (database.GetBool("TapUICrate") && !Pause)
            {
                // The tap-hand flag is always written for the first world, whichever world this
                // controller serves.
                gameDataContext.SetValue("showTapHand", true, WorldType.First);
                
                int crateCount = _world.GetCrateCount(_world.Type);
                

                // Only a 1x1 free cell is checked. While the world is full or has no free cell,
                // the counter does not advance.
                if (crateCount >= gameConfig.maxCrates || !HasFreeSpawnPoint(new CityIntVector2(1, 1)))
                {
                    if (_world.Type == World.ActiveWorld)
                    {
                        gameDataContext.SetHasHitMaxCrates(true);
                    }
                }
                else
                {
                    // Each purchase halves the interval on its own. A 10 s crateSpawnTime becomes
                    // 5 s with the drop increase, 2.5 s with the 4X one as well, and 1.25 s in the
                    // second world while the faster-crates timer runs.
                    float spawnTime = dataProvider.HasPurchasedDropIncrease()
                        ? gameConfig.crateSpawnTime * 0.5f
                        : gameConfig.crateSpawnTime;
                    spawnTime *= dataProvider.HasPurchasedDropIncrease4X() ? 0.5f : 1f;
                    
                    bool hasDoubleCrate = false;
                    if (_world.Type == WorldType.Second)
                    {
                        hasDoubleCrate = _fasterCratesController.RemainingTime > 0;
                        spawnTime = hasDoubleCrate ? spawnTime * 0.5f : spawnTime;
                    }

                    // The counter is compared before it is advanced, so the spawn happens on the
                    // frame after it passes spawnTime, and the reset counter then gets this
                    // frame's delta.
                    if (timeCounter > spawnTime)
                    {
                        timeCounter = 0;
                        SpawnWeightedCrate();
                    }
                    timeCounter += Time.deltaTime;
                    
                    if (_world.Type == World.ActiveWorld)
                    {
                        gameDataContext.SetHasHitMaxCrates(false);
                        // The fill fraction and the seconds left both feed the active world's
                        // countdown display.
                        gameDataContext.SetSpawnCrateTimeNormalised(timeCounter, spawnTime);
                        gameDataContext.SetSpawnCrateTime(spawnTime - timeCounter, hasDoubleCrate);
                    }
                }

            }
            else
            {
                gameDataContext.SetValue("showTapHand", false, WorldType.First);
            }
        }

        /// <summary>
        /// Ignores the crate limit, so the stored count is neither checked nor raised.
        /// </summary>
        public void SpawnTutorialCrateAt(CityIntVector2 gridPos)
        {
            SpawnCrateAt(gridPos, GetWeightedCrate(), true, DataProvider.CRATE_NORMAL_RESIDENTIAL_ID);
        }

        /// <summary>
        /// Adding to the counter brings the next spawn closer; this is skipped while the data
        /// context holds maxCrates as true.
        /// </summary>
        public void SubtractTimeFromSpawnTime(float time)
        {
            if (!gameDataContext.GetValue<bool>("maxCrates"))
            {
                timeCounter += time;
            }
        }

        /// <summary>
        /// A mystery roll together with the more-mystery purchase gives the 75 or the 2 mystery id.
        /// Without a roll, the first purchased tier from two to seven wins. A roll without that
        /// purchase fails every tier check and ends on the plain mystery id. No roll and no tier
        /// give the normal residential id.
        /// </summary>
        public bool SpawnWeightedCrate()
        {
            BuildingVO data = GetWeightedCrate();
            
            var mysteryBoxRoll = dataProvider.RollForMysteryBox(DataProvider.MYSTERY_BOX_SPAWN_ID, _world.Type);
            string crateId;
            if (mysteryBoxRoll && dataProvider.HasPurchasedMoreMystery())
            {
                crateId = dataProvider.HasPurchasedMoreMystery75()
                    ? DataProvider.MYSTERY_BOX_SPAWN_ID75
                    : DataProvider.MYSTERY_BOX_SPAWN_ID2;
            }
            else
            {
                if (dataProvider.HasPurchasedTierTwoBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID2;
                }
                else if (dataProvider.HasPurchasedTierThreeBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID3;
                }
                else if (dataProvider.HasPurchasedTierFourBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID4;
                }
                else if (dataProvider.HasPurchasedTierFiveBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID5;
                }
                else if (dataProvider.HasPurchasedTierSixBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID6;
                }
                else if (dataProvider.HasPurchasedTierSevenBetterCratesIncrease() && !mysteryBoxRoll)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_ID7;
                }
                else
                    crateId = mysteryBoxRoll ? DataProvider.MYSTERY_BOX_SPAWN_ID : DataProvider.CRATE_NORMAL_RESIDENTIAL_ID;
            }

            return SpawnCrate(data, false, crateId);
        }

        /// <summary>
        /// Picks a random free cell; when none exists, (-1,-1) is passed on to SpawnCrateAt's
        /// validity checks.
        /// </summary>
        public bool SpawnCrate(BuildingVO buildingData, bool ignoreCrateCount, string crateId, bool wasPurchased = false)
        {
            CityIntVector2 pos = GetFreeSpawnPoint(buildingData.dimensions);
            return SpawnCrateAt(pos, buildingData, ignoreCrateCount, crateId,  wasPurchased);
        }

        public bool SpawnCrateAt(CityIntVector2 gridPosition, BuildingVO buildingData, bool ignoreCrateCount, string crateId, bool wasPurchased = false)
        {
            int crateCount = _world.GetCrateCount(_world.Type);
            WGridController gridController = _world.GridController;
            // Nothing is created unless the cell is inside the grid and, when ignoreCrateCount is
            // false, the world holds fewer than maxCrates.
            if (gridController.IsValidX(gridPosition.x) && gridController.IsValidY(gridPosition.y))
            {
                if (crateCount < gameConfig.maxCrates || ignoreCrateCount)
                {
                    // Only the normal residential id is swapped for the world's variant before the
                    // crate data lookup.
                    crateId = ArrangeCrateId(crateId);
                    CrateVO cVO = dataProvider.GetCrateDataById(crateId);
                    Entity crate = cVO.CreateEntity(buildingData, wasPurchased);

                    Vector3 worldPosition = gridController.GetCellPosition(gridPosition.x, gridPosition.y);
                    // The crate starts 10 units above its cell and bounces down onto it over one
                    // second.
                    worldPosition.y += 10;
                    crate.view.view.transform.position = worldPosition;
                    gridController.LerpEntityToPosition(crate, gridPosition.x, gridPosition.y, true, null, LeanTweenType.easeOutBounce, 1f);
                    crate.view.SetViewLayerOrder(20);

                    // The pooled crate-open effect doubles as the spawn effect.
                    GameObject fx =
                        ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("crateOpenFX");
                    fx.transform.position = crate.view.view.transform.position;
                    // The sound plays only for the active world.
                    if (_world.Type == World.ActiveWorld)
                    {
                        AudioController.Inst.PlayEffect("crateAppeared");
                    }

                    if (!ignoreCrateCount)
                    {
                        // Writes back the count read before this spawn plus one.
                        crateCount++;
                        dataProvider.OverrideData("crate_count", crateCount);
                    }

                    // Once no cell is empty, the full flag for this world is raised; nothing here
                    // clears it.
                    if (gridController.GetNumEmptyCells() == 0)
                    {
                        switch (_world.Type)
                        {
                            case WorldType.Second:
                                gameDataContext.UpdateSunsetIsFull(true);
                                break;
                            case WorldType.First:
                                gameDataContext.UpdateGreenlandIsFull(true);
                                break;
                            case WorldType.Third:
                                gameDataContext.UpdateWinterIsFull(true);
                                break;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tier and mystery ids pass through unchanged, and the first world keeps the base id.
        /// </summary>
        private string ArrangeCrateId(string crateId)
        {
            
            if (crateId == DataProvider.CRATE_NORMAL_RESIDENTIAL_ID)
            {
                if (_world.Type == WorldType.Second)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_SUNSET_ID;
                }
                else if (_world.Type == WorldType.Third)
                {
                    crateId = DataProvider.CRATE_NORMAL_RESIDENTIAL_WINTER_ID;
                }
            }

            return crateId;
        }
        

        /// <summary>
        /// Roulette pick over buildingSpawning.buildings: r falls between 0 and the total weight,
        /// and the first entry whose running sum exceeds r wins. With weights 1 and 3 and r = 2.5,
        /// the first entry (sum 1) is skipped and the second (sum 4) is taken. A purchased tier
        /// skips the weighting and returns the first entry at level 1 to 6 for tiers two to seven.
        /// </summary>
        private BuildingVO GetWeightedCrate()
        {
            float totalWeight = 0.0f;
            foreach (Cargo crate in buildingSpawning.buildings)
            {
                totalWeight += crate.weight;
            }

            float r = UnityEngine.Random.Range(0.0f, totalWeight);

            totalWeight = 0.0f;
            foreach (Cargo crate in buildingSpawning.buildings)
            {
                totalWeight += crate.weight;

                if (dataProvider.HasPurchasedTierTwoBetterCratesIncrease())
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, 1);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
                else if (dataProvider.HasPurchasedTierThreeBetterCratesIncrease())
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, 2);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
                else if (dataProvider.HasPurchasedTierFourBetterCratesIncrease())
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type,3);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
                else if (dataProvider.HasPurchasedTierFiveBetterCratesIncrease())
                {
                   BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, 4);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
                else if (dataProvider.HasPurchasedTierSixBetterCratesIncrease())
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, 5);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
                else if (dataProvider.HasPurchasedTierSevenBetterCratesIncrease())
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, 6);
                    buildingData.worldType = _world.Type;
                    return buildingData; 
                }
                else if (totalWeight > r)
                {
                    BuildingVO buildingData = dataProvider.GetBuildingDataByTypeAndLevel(crate.type, _world.Type, crate.level);
                    buildingData.worldType = _world.Type;
                    return buildingData;
                }
            }
            // Reached when no entry passes, for example with an empty list or a total weight of
            // zero.
            throw new InvalidProgramException("Something went wrong with the weight calculations");
        }

        /// <summary>
        /// True when the cell GetFreeSpawnPoint picks is a valid position for the given size in the
        /// grid controller.
        /// </summary>
        public bool HasFreeSpawnPoint(CityIntVector2 dimensions)
        {
            CityIntVector2 freeSpawnPoint = GetFreeSpawnPoint(dimensions);
            return _world.GridController.IsValidPosition(freeSpawnPoint.x, freeSpawnPoint.y, dimensions);
        }

        /// <summary>
        /// Makes the same checks as SpawnCrateAt without spawning. It draws its own random cell, so
        /// a later spawn may land elsewhere.
        /// </summary>
        public bool CanSpawnBuilding(BuildingVO building, bool ignoreCrateCount)
        {
            CityIntVector2 pos = GetFreeSpawnPoint(building.dimensions);

            int crateCount = _world.GetCrateCount(_world.Type);

            WGridController gridController = _world.GridController;
            if (gridController.IsValidX(pos.x) && gridController.IsValidY(pos.y))
            {
                if (crateCount < gameConfig.maxCrates || ignoreCrateCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans every cell, keeps the unlocked ones with no entity and returns one of them
        /// uniformly at random; (-1,-1) means there are none.
        /// </summary>
        public CityIntVector2 GetFreeSpawnPoint(CityIntVector2 buildingDimension)
        {
            WGridController gridController = _world.GridController;

            var cells = gridController.Cells;
            var emptyCells = new System.Collections.Generic.List<Cell>();
            foreach (var cell in cells)
            {
                var entity = gridController.GetEntity(cell.coordinate.x, cell.coordinate.y);
                if (entity == null && cell.isUnlocked)
                {
                    emptyCells.Add(cell);
                }
            }

            if (emptyCells.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, emptyCells.Count);
                return emptyCells[index].coordinate;

            }

            return new CityIntVector2(-1, -1);
        }
    }
}
