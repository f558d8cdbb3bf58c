/*
 * Tracks the single building per world that is currently being frozen, and picks the next one when
 * that building finishes or breaks. Initialize subscribes to the merge, move and crate-open
 * events, then recovers the tracked house from the stored entity states. Execute runs at most once
 * every 100 ms. It pushes freeze progress to the views and calls FreezeBuilding whenever no house
 * is tracked or the tracked one is Frozen or None. FreezeBuilding picks a candidate through
 * FindNextFreezingBuilding, stamps the cooldown, begin and end ticks on it, copies them to the
 * matching PlayerBuilding record and persists player data. FreezeOfflineBuilding replays freezes
 * for the time the player was away.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Entitas;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Components;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;

using SRF;

using UnityEngine;

namespace Game.Scripts.Controllers
{
    public class FrozenHouseController
    {
        private readonly World _world;
        private readonly DataProvider _dataProvider;

        /// <summary>
        /// Measured in minutes, because it is passed to AddMinutes, so a freeze begins two minutes
        /// after its cooldown stamp.
        /// </summary>
        private const int CoolDownTime = 2;
        /// <summary>
        /// The building whose freeze is being tracked; null makes the next CheckForNewFreezingHouse
        /// call start a new freeze.
        /// </summary>
        private Entity _freezingHouse;

        /// <summary>
        /// Tick count of the last Execute pass; -1 until the first pass, so that pass is never
        /// throttled.
        /// </summary>
        private long _lastExecuteTime = -1;
        /// <summary>
        /// -1 until PrintBuildingFreezingStates first runs; that first call only records the time.
        /// </summary>
        private long _printTime = -1;

        public FrozenHouseController(World world)
        {
            _world = world;
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        /// <summary>
        /// Re-queried on every read, so each access builds a fresh list of non-crate,
        /// non-mystery-box buildings that carry a FrozenHouse component.
        /// </summary>
        private List<Entity> BuildingEntities
        {
            get
            {
                var buildings = _world.WorldManager.GetAllBuildingEntities(_world.Type);
                return buildings.Where(entity => !entity.hasCrate && !entity.hasMysteryBox && entity.hasFrozenHouse).ToList();
            }
        }

        /// <summary>
        /// The persisted building records for this world, indexed by the world type cast to int;
        /// they are matched to entities through EntityId.
        /// </summary>
        private List<PlayerBuilding> Buildings
        {
            get
            {
                var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData", null);
                return playerData.NewWorldData[(int)_world.Type].Buildings;
            }
        }

        /// <summary>
        /// Each call adds one more subscription to each event, so a second call would run every
        /// handler twice.
        /// </summary>
        public void Initialize()
        {
            _world.GameController.BuildingMergeEvent += OnMergeHandler;
            _world.GameController.BuildingMoveEvent += OnMoveHandler;
            _world.CrateOpenerController.CrateOpenEvent += OnCrateOpenHandler;

            AssignFreezingBuilding();
        }

        /// <summary>
        /// The first pass takes the first building in Freezing or CoolDown. Only if none is found
        /// does a second pass take the first building in None. Frozen buildings are never picked
        /// here.
        /// </summary>
        private void AssignFreezingBuilding()
        {
            foreach (var building in BuildingEntities)
            {
                if (building.frozenHouse.State == FrozenHouseState.Freezing)
                {
                    _freezingHouse = building;
                    break;
                }

                if (building.frozenHouse.State == FrozenHouseState.CoolDown)
                {
                    _freezingHouse = building;
                    break;
                }
            }

            if (_freezingHouse == null)
            {
                foreach (var building in BuildingEntities)
                {
                    if (building.frozenHouse.State == FrozenHouseState.None)
                    {
                        _freezingHouse = building;
                        break;
                    }
                }
            }
        }

        private void OnCrateOpenHandler(Entity building)
        {
            // A crate opening only starts a freeze when nothing is tracked and the opened entity
            // has a FrozenHouse component.
            if (building != null && building.hasFrozenHouse && _freezingHouse == null)
            {
                FreezeBuilding(DateTime.Now);
            }
        }

        /// <summary>
        /// Stamps the cooldown at now, the begin at now plus 2 minutes, and the end at now plus
        /// freezeTime seconds. For example, with freezeTime 300: cooldown T, begin T+2 min, end T+5
        /// min. The end is measured from now, not from begin.
        /// </summary>
        private void FreezeBuilding(DateTime now)
        {
            var freezingHouseEntity = FindNextFreezingBuilding();
            if (freezingHouseEntity != null)
            {
                freezingHouseEntity.frozenHouse.CoolDownTime = now.Ticks;
                freezingHouseEntity.frozenHouse.BeginTime = now.AddMinutes(CoolDownTime).Ticks;


                // Returns -1 when no player record or building data entry matches. In that case
                // only the cooldown and begin ticks are set, and nothing is persisted.
                int freezeTime = GetFreezeCooldown(freezingHouseEntity.view.entityId);
                if (freezeTime != -1)
                {
                    freezingHouseEntity.frozenHouse.EndTime = now.AddSeconds(freezeTime).Ticks;

                    foreach (var building in Buildings)
                    {
                        if (building.EntityId == freezingHouseEntity.view.entityId)
                        {
                            // The int overload excludes its maximum, so this yields 1 to 3 and
                            // plays freeze1 to freeze3.
                            var index = UnityEngine.Random.Range(1, 4);
                            AudioController.Inst.PlayEffect("freeze" + index);

                            building.FreezeCooldown = freezingHouseEntity.frozenHouse.CoolDownTime;
                            building.FreezeBegin = freezingHouseEntity.frozenHouse.BeginTime;
                            building.FreezeEnd = freezingHouseEntity.frozenHouse.EndTime;

                            break;
                        }
                    }
                    // Runs once the freeze time is known, even if no PlayerBuilding record matched
                    // the entity.
                    _dataProvider.PersistPlayerData();
                }
            }

            // Assigned even when no candidate was found, so a null result clears the tracked
            // house.
            _freezingHouse = freezingHouseEntity;
        }

        private void OnMoveHandler(Entity building, CityIntVector2 oldposition)
        {
        }

        /// <summary>
        /// When either merged building has a freeze state other than None, this plays a break sound
        /// and places a pooled breakFX at the collided building's view. It then chooses the next
        /// house to freeze.
        /// </summary>
        private void OnMergeHandler(Entity dragged, Entity collided)
        {
            if ((dragged.hasFrozenHouse && dragged.frozenHouse.State != FrozenHouseState.None) ||
                (collided.hasFrozenHouse && collided.frozenHouse.State != FrozenHouseState.None))
            {
                var index = UnityEngine.Random.Range(1, 4);
                AudioController.Inst.PlayEffect("break" + index);

                var poolProvider = ServiceLocator.Instance.GetService<PoolProvider>();
                var breakFx = poolProvider.RequestGameObject("breakFX");

                breakFx.transform.position = collided.view.view.transform.position;
                // The scale follows the camera zoom: an orthographicSize of 8 gives a scale of 1.
                breakFx.transform.localScale = Vector3.one / 8 * Camera.main.orthographicSize;

                FreezeBuilding(DateTime.Now);
            }
        }

        public void Execute()
        {
            if (_lastExecuteTime != -1)
            {
                // Any pass sooner than 100 ms after the previous one returns here without doing
                // work.
                bool isAfterExection = DateTime.Now.Subtract(new DateTime(_lastExecuteTime)).TotalMilliseconds > 100;
                if (!isAfterExection) return;
            }

            _lastExecuteTime = DateTime.Now.Ticks;

            UpdateFreezeAnimation();
            CheckForNewFreezingHouse();
        }

        /// <summary>
        /// Logs at most once per second, and only while a house is tracked.
        /// </summary>
        private void PrintBuildingFreezingStates()
        {
            if (_printTime == -1)
            {
                _printTime = DateTime.Now.Ticks;
            }
            else
            {
                if (_freezingHouse != null)
                {
                    var _time = new DateTime(_printTime);
                    bool isTimeToPrint = DateTime.Now.Subtract(_time).TotalSeconds >= 1;

                    if (isTimeToPrint)
                    {
                        _printTime = DateTime.Now.Ticks;

                        Debug.Log("---- [FREEZING STATE] -----------------------------------------------");
                        if (_freezingHouse != null)
                            Debug.Log("---- [FREEZING STATE] freezingHouse_id: " + _freezingHouse.view.entityId + " " + _freezingHouse.building.id);

                        foreach (var building in BuildingEntities)
                        {
                            Debug.Log(string.Format("---- [FREEZING STATE] id: {0}, state: {1}, cooldown: {2}", building.view.entityId, building.frozenHouse.State, new DateTime(building.frozenHouse.CoolDownTime)));
                        }
                        Debug.Log("---- [FREEZING STATE] -----------------------------------------------");
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the current house while it is in any state other than Frozen or None, or when it
        /// has lost its FrozenHouse component. Otherwise a new freeze is started.
        /// </summary>
        private void CheckForNewFreezingHouse()
        {
            if (_freezingHouse != null)
            {
                if (!_freezingHouse.hasFrozenHouse)
                {
                    return;
                }

                var isFrozenState = _freezingHouse.frozenHouse.State == FrozenHouseState.Frozen;
                var isNoneState = _freezingHouse.frozenHouse.State == FrozenHouseState.None;
                if (!isFrozenState && !isNoneState)
                {
                    return;
                }
            }

            FreezeBuilding(DateTime.Now);
        }

        /// <summary>
        /// Looks up in two steps: entity id to BuildingId in player data, then BuildingId to
        /// freezeTime in building_data. The result is in seconds.
        /// </summary>
        private int GetFreezeCooldown(int entityId)
        {
            string buildingId = null;
            foreach (var building in Buildings)
            {
                if (building.EntityId == entityId)
                {
                    buildingId = building.BuildingId;
                    break;
                }
            }

            if (buildingId != null)
            {
                var buildingDataList = _dataProvider.GetSingleData<BuildingData>("Data/Buildings/building_data", null);
                foreach (var building in buildingDataList.buildingData)
                {
                    if (buildingId.Equals(building.id))
                    {
                        return building.freezeTime;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Walks the buildings from lowest level up. maxLevel moves to the next level only while no
        /// candidate is found yet, and candidates are None buildings at that level. Example: levels
        /// 1 Frozen, 2 None, 2 None, 3 None. Level 1 adds nothing, maxLevel moves to 2 and both
        /// level-2 buildings are added, and the level-3 building is skipped.
        /// </summary>
        private Entity FindNextFreezingBuilding()
        {
            Entity houseEntity = null;

            var candidates = new List<Entity>();
            var sortedEntities = BuildingEntities.OrderBy(b => b.building.level).ToList();

            int maxLevel = -1;
            foreach (var building in sortedEntities)
            {
                if (maxLevel == -1)
                {
                    maxLevel = building.building.level;
                }
                else
                {
                    if (maxLevel != building.building.level && candidates.Count == 0)
                    {
                        maxLevel = building.building.level;
                    }
                }

                if (maxLevel == building.building.level && building.frozenHouse.State == FrozenHouseState.None)
                {
                    candidates.Add(building);
                }
                else
                {
                    // A building that is already Freezing or CoolDown clears every candidate, so
                    // no second freeze starts while one is in progress.
                    if (building.frozenHouse.State == FrozenHouseState.Freezing || building.frozenHouse.State == FrozenHouseState.CoolDown)
                    {
                        candidates.Clear();
                        break;
                    }
                }
            }

            if (candidates.Count > 0)
            {
                // Picks one of the lowest-level None buildings at random.
                houseEntity = candidates.Random();
            }

            return houseEntity;
        }

        private void UpdateFreezeAnimation()
        {
            // Only views whose Process is above zero are updated.
            foreach (var building in BuildingEntities)
            {
                var process = building.frozenHouse.Process;
                if (process > 0)
                {
                    building.view.UpdateFreezeAnimation(process);
                }
            }
        }

        /// <summary>
        /// Returns unless now is later than quitTime. The scan sets freeze when any None building
        /// exists. When several buildings are Freezing, CoolDown or Frozen, the last one scanned
        /// decides the candidate and state.
        /// </summary>
        public void FreezeOfflineBuilding(DateTime quitTime)
        {
            var now = DateTime.Now;
            bool isBackFromOffline = (now - quitTime).TotalMilliseconds > 0;
            if (!isBackFromOffline) return;

            Entity candidate = null;
            bool freeze = false;
            FrozenHouseState state = FrozenHouseState.None;
            foreach (var building in BuildingEntities)
            {
                if (building.hasFrozenHouse)
                {
                    switch (building.frozenHouse.State)
                    {
                        case FrozenHouseState.None:
                            freeze = true;
                            break;
                        case FrozenHouseState.Freezing:
                        case FrozenHouseState.CoolDown:
                            candidate = building;
                            var process = building.frozenHouse.Process;
                            if (process > 0)
                            {
                                building.view.UpdateFreezeAnimation(process);
                            }
                            // A CoolDown or Freezing building counts as Frozen once its Process
                            // reaches 1.
                            state = process >= 1 ? FrozenHouseState.Frozen : FrozenHouseState.Freezing;
                            break;
                        case FrozenHouseState.Frozen:
                            state = FrozenHouseState.Frozen;
                            candidate = building;
                            break;
                    }
                }
            }

            if (freeze)
            {
                switch (state)
                {
                    // With no frozen or freezing building, a freeze is stamped from quitTime and
                    // the scan repeats against that state.
                    case FrozenHouseState.None:
                        FreezeBuilding(quitTime);
                        FreezeOfflineBuilding(quitTime);
                        break;
                    case FrozenHouseState.Frozen:

                        // The next freeze starts after the cooldown plus the candidate's
                        // begin-to-end span. For example, a 3-minute span with a quit at T gives
                        // T+5 min.
                        var diffTime = new DateTime(candidate.frozenHouse.EndTime).Subtract(new DateTime(candidate.frozenHouse.BeginTime));
                        quitTime = quitTime.AddMinutes(CoolDownTime).Add(diffTime);

                        FreezeBuilding(quitTime);
                        FreezeOfflineBuilding(quitTime);
                        break;
                }
            }
        }
    }
}
