/*
 * Boots the game scene and runs its systems. Awake starts the services, makes the game pool and
 * registers the "gamedata" context. Start is a coroutine: it builds the three lands over one
 * shared WorldManager, FasterCratesController and CameraSizeController, and gathers every system
 * into one list. It then makes the panel controllers, puts back the saved boards and per-land
 * values, and initializes the systems. Update executes that list each frame and OnDestroy cleans
 * it up, always in the order the systems were added. The static worlds array is filled in Start,
 * so GetGridController works only after that.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.FPS;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI;
using Game.Scripts.Controllers.UI.Panels;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.ConfigABTest;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.UserService;
using Entitas;
using Game.Scripts.Controllers;
using Game.Scripts.Controllers.GAchievement;
using BrataRen.CityMerge.Tutorial;
using StandIn.Servers;
using UnityEngine;

/// <summary>
/// The start of the game scene. Awake boots the services and the data context; Start builds the
/// three lands with their systems and saved boards and initializes the systems, once every object
/// of the scene is awake. Each frame every system executes; the systems clean up when the scene ends. The
/// player data is saved on pause and on quit when it changed.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Indexed by (int)WorldType, as Start puts the land of type i at worlds[i]. It is null until
    /// Start runs, so an earlier GetGridController call throws a NullReferenceException.
    /// </summary>
    private static World[] worlds;
    /// <summary>
    /// One list serves every phase: the order of adding here is the order of Initialize, Execute
    /// and Cleanup.
    /// </summary>
    private readonly List<ISystem> systems = new List<ISystem>();
    private readonly FramePerSecond framePerSecond = new FramePerSecond();

    public static WGridController GetGridController(WorldType type)
    {
        return worlds[(int) type].GridController;
    }

    private void Awake()
    {
        CityMergeServices.Initialize();
        // The game pool must exist before any entity is made; the first ones are made in
        // LoadBoards during Start.
        Pools.sharedInstance.SetAllPools();
        ContextManager.Inst.RegisterContext(GameDataContext.Instance);
        ContextManager.Inst.RefreshContextComponents();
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

    /// <summary>
    /// Returning IEnumerator makes Unity run Start as a coroutine. Everything up to the yield runs
    /// before the first Update, and the rest runs one frame later.
    /// </summary>
    private IEnumerator Start()
    {
        GameDataContext gameDataContext = GameDataContext.Instance;
        DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        // FindObjectOfType gives null if the scene holds none, and the panel controllers below
        // take the value as it is.
        MergeCityNavigationController navigationController = FindObjectOfType<MergeCityNavigationController>();
        var worldManager = new WorldManager();
        var fasterCratesController = new FasterCratesController(gameDataContext);
        systems.Add(worldManager);
        systems.Add(fasterCratesController);

        var cameraSizeController = new CameraSizeController();
        // All three lands are made before any creates its systems, since CreateSystems takes the
        // whole array. Land i gets type (WorldType)i, so index and type match.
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
            // All lands share this one camera size controller, which is also added to the systems
            // below.
            world.GridController.CameraSizeController = cameraSizeController;
        }

        new WorldChangeController(gameDataContext, cameraSizeController.MainCamera, cameraSizeController);
        gameDataContext.SetWorld(World.ActiveWorld);
        systems.Add(cameraSizeController);
        StarterPackController starterPackController = StarterPackController.CreateStarterpackController(gameDataContext, dataProvider, navigationController);
        systems.Add(starterPackController);
        TrackerPayload.Init(worlds);
        StartGameTracker.Init();
        EndGameTracker.Init();
        MergeTracker.Init();
        EconomyTracker.Init();
        StoreFunnelTracker.Init();
        DropBoostFunnelTracker.Init();
        OffersGameTracker.Init();
        EventFunnelTracker.Init();
        EventRewardTracker.Init();
        RestartGameTracker.Init();
        TutorialTracker.Init();
        // The panel controllers are made before the boards are loaded and before any system is
        // initialized.
        CreatePanelControllers(navigationController, gameDataContext, dataProvider, fasterCratesController, starterPackController);

        LoadBoards(dataProvider, worldManager);
        // For each land type i, the context gets that land's experience and coins. Every land then
        // gets OnActivateHandler(level, level, i), with the old and new level equal; with three
        // lands that makes nine calls.
        for (int i = 0; i < worlds.Length; i++)
        {
            int level = dataProvider.GetRealPlayerLevel((WorldType) i);
            gameDataContext.SetCurrPlayerExperience(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").GetExperience((WorldType) i), (WorldType) i);
            gameDataContext.SetCurrPlayerSoftCurrency(dataProvider.GetPlayerSoftCurrency((WorldType) i), (WorldType) i);
            foreach (World world in worlds)
            {
                world.OnActivateHandler(level, level, (WorldType) i);
            }
        }
        gameDataContext.UpdatePrestigeBadges(dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").NewWorldData[0].PrestigeState);
        World.WorldChangeEventHandler += navigationController.OnWorldChanged;
        navigationController.ShowWinterChestBonusButtons();
        AudioController.Inst.PlayBackgroundMusic("backgroundMusic");

        // Only systems that implement IInitializeSystem are initialized, in list order, once every
        // land, controller and board is in place.
        foreach (ISystem system in systems)
        {
            if (system is IInitializeSystem)
            {
                ((IInitializeSystem) system).Initialize();
            }
        }
        // These two are initialized here, after the systems, and only when their land has one.
        if (worlds[(int) WorldType.Second].PartyHouseController != null)
        {
            worlds[(int) WorldType.Second].PartyHouseController.Initialize();
        }
        if (worlds[(int) WorldType.Third].FrozenHouseController != null)
        {
            worlds[(int) WorldType.Third].FrozenHouseController.Initialize();
        }
        // Legacy diamonds become coins at a minute of the first land's income each.
        DiamondPanelController.Instance.Ready(AchievementManager.Instance.GetRawCurrencyPerSecond(WorldType.First) * 60);
        // The starter-pack offer cycle starts once the tutorial is over.
        TutorialController.OnComplete += id => StartStarterPack(starterPackController, id);
        // The offer's panel shows the lands' income, which the first frame computes.
        yield return null;
        // An empty string never starts the offer, so this call starts it only when the Shop step
        // is already complete.
        StartStarterPack(starterPackController, TutorialScriptLibrary.IsTutorialStepComplete("Shop") ? "Shop_completed" : "");
    }

    /// <summary>
    /// Both callers pass a tutorial id. The offer starts only for "Shop_completed" while the saved
    /// starter pack state is still None; any other id does nothing, and once the state has left
    /// None neither caller starts it.
    /// </summary>
    private static void StartStarterPack(StarterPackController starterPackController, string completedTutorial)
    {
        PlayerData playerData = ServiceLocator.Instance.GetService<DataProvider>().GetSingleData<PlayerData>("Data/defaultPlayerData");
        if (completedTutorial == "Shop_completed" && playerData.StarterPackData.State == StarterPackState.None)
        {
            starterPackController.Start();
        }
    }

    /// <summary>
    /// The controllers of the panels; each finds its view and registers itself with the navigation.
    /// </summary>
    private static void CreatePanelControllers(MergeCityNavigationController navigation, GameDataContext gameDataContext,
        DataProvider dataProvider, FasterCratesController fasterCratesController, StarterPackController starterPackController)
    {
        // The tutorial library is taken from the first land's systems. First throws
        // InvalidOperationException if it has none, so this must run after CreateSystems.
        TutorialScriptLibrary tutorial = worlds[(int) WorldType.First].Systems.OfType<TutorialScriptLibrary>().First();
        tutorial.BottomPanelController = new BottomPanelController(worlds);
        tutorial.NewBuildingPanelController = new NewBuildingPanelController(navigation);
        new EventErrorPanelController(navigation);
        new ErrorPanelController(navigation);
        new CurrShopRedirectPanelController(navigation);
        new RateUsPanelController(navigation);
        new DoubledPanelController(navigation);
        new DropIncreaseShopController(navigation, gameDataContext);
        new DoubleGoldProductionPanelController(navigation, gameDataContext);
        new AccumulatedCurrencyPanelController(navigation, worlds, gameDataContext);
        new FasterCratesPanelController(navigation, fasterCratesController, worlds[(int) WorldType.Second].WorldConfig, gameDataContext);
        new AchievementPanelController(gameDataContext);
        new MysteryBoxPanelController(navigation, gameDataContext);
        new SettingsPanelController(navigation, gameDataContext);
        new RemoveAdsPanelController(navigation, gameDataContext);
        new PrestigePanelController(gameDataContext, navigation, dataProvider, worlds);
        new WinterChestPanelController(navigation, gameDataContext);
        InfoPanelController.Create(navigation, worlds[(int) WorldType.First].BackgroundSpawnController);
        DiamondPanelController.Create(navigation, gameDataContext);
        WarningPanelController.CreateInstance(gameDataContext, navigation);
        // One shop controller is made per land, each with that land's soft currency generator;
        // First throws if a land has none.
        foreach (World world in worlds)
        {
            new ShopPanelController(navigation, world, gameDataContext, world.Systems.OfType<SoftCurrencyGenerationController>().First());
        }
        var starterPackPanelController = new StarterPackPanelController(navigation, gameDataContext, starterPackController);
        tutorial.CurrencyShopPanelController = new CurrencyShopPanelController(gameDataContext);
        tutorial.CurrencyShopPanelController.TutorialScriptLibrary = tutorial;
        // The helper ties the tutorial's currency shop to the lands and to the starter pack panel,
        // which is why that panel controller is kept in a variable.
        new CurrencyShopPanelHelper(tutorial.CurrencyShopPanelController, worlds, starterPackPanelController, gameDataContext);
        navigation.ConnectionController = ConnectionController.Instance;
    }

    /// <summary>
    /// Puts the saved buildings and crates of every land back on their cells, keeping their ids and
    /// their freeze.
    /// </summary>
    private static void LoadBoards(DataProvider dataProvider, WorldManager worldManager)
    {
        PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
        foreach (World world in worlds)
        {
            foreach (PlayerBuilding saved in playerData.NewWorldData[(int) world.Type].Buildings)
            {
                // IsCrate picks the factory: crate data looked up by CrateId, else building data
                // looked up by BuildingId.
                Entity entity = saved.IsCrate
                    ? dataProvider.GetCrateDataById(saved.CrateId).CrateEntityFromPlayerData(saved)
                    : dataProvider.GetBuildingById(saved.BuildingId).CreateEntityFromPlayerBuilding(saved);
                // The saved entity id is written on the entity's View component, which the factory
                // must have added.
                entity.view.entityId = saved.EntityId;
                // Freeze times are restored only on entities with a FrozenHouse component; on
                // others the saved freeze values are ignored.
                if (entity.hasFrozenHouse)
                {
                    entity.frozenHouse.CoolDownTime = saved.FreezeCooldown;
                    entity.frozenHouse.BeginTime = saved.FreezeBegin;
                    entity.frozenHouse.EndTime = saved.FreezeEnd;
                }
                // The same saved id is locked with the world manager before the entity is placed
                // on its saved cell.
                worldManager.LockId(saved.EntityId);
                world.GridController.PositionEntity(entity, saved.GridPosition.x, saved.GridPosition.y, false, null);
            }
        }
    }

    private void Update()
    {
        framePerSecond.Update();
        EndGameTracker.UpdateGameDuration();
        // Only IExecuteSystem members run, in the order they were added in Start.
        foreach (ISystem system in systems)
        {
            if (system is IExecuteSystem)
            {
                ((IExecuteSystem) system).Execute();
            }
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // Saves only on going into pause, not on coming back.
        if (paused)
        {
            SavePlayerData();
        }
    }

    private void OnApplicationQuit()
    {
        SavePlayerData();
    }

    private static void SavePlayerData()
    {
        DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        // Persists only when the saved PlayerData is flagged dirty, so a pause or quit with no
        // change writes nothing.
        if (dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").IsDirty)
        {
            dataProvider.PersistPlayerData();
        }
    }

    private void OnDestroy()
    {
        // Only ICleanupSystem members clean up, in list order, when the scene's Main is destroyed.
        foreach (ISystem system in systems)
        {
            if (system is ICleanupSystem)
            {
                ((ICleanupSystem) system).Cleanup();
            }
        }
    }
}
