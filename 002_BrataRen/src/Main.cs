using System.Collections.Generic;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.ConfigABTest;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.UserService;
using Entitas;
using Game.Scripts.Controllers;
using StandIn.Servers;
using UnityEngine;

/// <summary>
/// The start of the game scene. Awake boots the services and the data context; Start builds the
/// three lands with their systems and saved boards and initializes the systems, once every object
/// of the scene is awake. Each frame every system executes, and cleans up at the end of the frame.
/// </summary>
public class Main : MonoBehaviour
{
    private static World[] worlds;
    private readonly List<ISystem> systems = new List<ISystem>();

    public static WGridController GetGridController(WorldType type)
    {
        return worlds[(int) type].GridController;
    }

    private void Awake()
    {
        CityMergeServices.Initialize();
        Pools.sharedInstance.SetAllPools();
        ContextManager.Inst.RegisterContext(GameDataContext.Instance);
        GameDataContext.Instance.ListenUpdateEvent();
        new ConfigABTestProvider(new ConfigABTestConfig
            {
                configEP = ServerSettings.ABTestUrl + "/config/", abtestEP = ServerSettings.ABTestUrl,
                appVersion = VersionManager.APP_VERSION, appId = "YOUR_APPLICATION_ID", platformId = "android",
                requestType = RequestType.CONFIG_ABTEST
            },
            ServiceLocator.Instance.GetService<IUserService>(), CityMergeServices.GetDB(),
            CityMergeServices.OnABSuccess, CityMergeServices.OnABFail);
    }

    private void Start()
    {
        GameDataContext gameDataContext = GameDataContext.Instance;
        DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        MergeCityNavigationController navigationController = FindObjectOfType<MergeCityNavigationController>();
        var worldManager = new WorldManager();
        var fasterCratesController = new FasterCratesController(gameDataContext);
        systems.Add(worldManager);
        systems.Add(fasterCratesController);

        worlds = new World[3];
        for (int i = 0; i < worlds.Length; i++)
        {
            worlds[i] = new World((WorldType) i, worldManager, navigationController, gameDataContext);
        }
        foreach (World world in worlds)
        {
            world.CreateSystems(worlds, fasterCratesController);
            systems.AddRange(world.Systems);
            dataProvider.PlayerLevelChangeHandler += world.OnActivateHandler;
        }

        var cameraSizeController = new CameraSizeController();
        new WorldChangeController(gameDataContext, cameraSizeController.MainCamera, cameraSizeController);
        systems.Add(cameraSizeController);
        systems.Add(StarterPackController.CreateStarterpackController(gameDataContext, dataProvider, navigationController));
        TrackerPayload.Init(worlds);

        // The panel controllers are created here.

        LoadBoards(dataProvider, worldManager);
        for (int i = 0; i < worlds.Length; i++)
        {
            int level = dataProvider.GetRealPlayerLevel((WorldType) i);
            foreach (World world in worlds)
            {
                world.OnActivateHandler(level, level, (WorldType) i);
            }
        }

        foreach (ISystem system in systems)
        {
            if (system is IInitializeSystem)
            {
                ((IInitializeSystem) system).Initialize();
            }
        }
        if (worlds[(int) WorldType.Second].PartyHouseController != null)
        {
            worlds[(int) WorldType.Second].PartyHouseController.Initialize();
        }
        if (worlds[(int) WorldType.Third].FrozenHouseController != null)
        {
            worlds[(int) WorldType.Third].FrozenHouseController.Initialize();
        }
    }

    /// <summary>
    /// Puts the saved buildings and crates of every land back on their cells, keeping their ids.
    /// </summary>
    private static void LoadBoards(DataProvider dataProvider, WorldManager worldManager)
    {
        PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
        foreach (World world in worlds)
        {
            foreach (PlayerBuilding saved in playerData.NewWorldData[(int) world.Type].Buildings)
            {
                Entity entity = saved.IsCrate
                    ? dataProvider.GetCrateDataById(saved.CrateId).CrateEntityFromPlayerData(saved)
                    : dataProvider.GetBuildingById(saved.BuildingId).CreateEntityFromPlayerBuilding(saved);
                entity.view.entityId = saved.EntityId;
                worldManager.LockId(saved.EntityId);
                world.GridController.PositionEntity(entity, saved.GridPosition.x, saved.GridPosition.y, false, null);
            }
        }
    }

    private void Update()
    {
        foreach (ISystem system in systems)
        {
            if (system is IExecuteSystem)
            {
                ((IExecuteSystem) system).Execute();
            }
        }
    }

    private void LateUpdate()
    {
        foreach (ISystem system in systems)
        {
            if (system is ICleanupSystem)
            {
                ((ICleanupSystem) system).Cleanup();
            }
        }
    }
}
