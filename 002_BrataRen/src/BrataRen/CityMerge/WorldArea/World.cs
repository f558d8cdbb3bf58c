using System.Collections.Generic;
using BrataRen.CityMerge.Controllers;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Tutorial;
using BrataRen.CityMerge.UI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.UI;
using Entitas;
using Game.Scripts.Controllers;

namespace BrataRen.CityMerge.WorldArea
{
    public delegate void WorldChangeEvent(WorldType oldType);

    /// <summary>
    /// One land of the game: its settings, its board and its systems. The static part is the switch
    /// between the lands.
    /// </summary>
    public class World
    {
        public WorldType Type { get; private set; }
        public GameConfig WorldConfig { get; private set; }
        /// <summary>
        /// Shared by all lands, since it saves every land's board at once.
        /// </summary>
        public WorldManager WorldManager { get; private set; }
        public WGridController GridController { get; private set; }
        public GameController GameController { get; private set; }
        public MergeHighlighterController MergeHighlightController { get; private set; }
        public UINavigationController NavigationController { get; private set; }
        public MergeCityNavigationController MergeCityNavigationController { get; private set; }
        public CrateSpawnController CrateSpawnController { get; private set; }
        public CrateOpenerController CrateOpenerController { get; private set; }
        public BackgroundSpawnController BackgroundSpawnController { get; private set; }
        public GiftBoxReplenishController GiftBoxReplenishController { get; private set; }
        public PartyHouseController PartyHouseController { get; private set; }
        public FrozenHouseController FrozenHouseController { get; private set; }
        /// <summary>
        /// The land can be visited: the first always, the others once the land before reached the
        /// activation level.
        /// </summary>
        public bool IsActive { get; set; }
        public readonly List<ISystem> Systems = new List<ISystem>();

        private readonly GameDataContext gameDataContext;

        public World(WorldType type, WorldManager worldManager, MergeCityNavigationController navigationController, GameDataContext gameDataContext)
        {
            Type = type;
            WorldConfig = ServiceLocator.Instance.GetService<DataProvider>().GetSingleData<GameConfig>(type == WorldType.First ? "Data/gameConfig"
                : type == WorldType.Second ? "Data/second_world_data" : "Data/third_world_data");
            WorldManager = worldManager;
            NavigationController = navigationController;
            MergeCityNavigationController = navigationController;
            this.gameDataContext = gameDataContext;
            IsActive = type == WorldType.First;
            GridController = new WGridController(this);
            MergeHighlightController = new MergeHighlighterController(this);
        }

        /// <summary>
        /// Builds the land's systems in the order they are initialized. Every land must exist first,
        /// since the background spawner reads them all.
        /// </summary>
        public void CreateSystems(World[] worlds, FasterCratesController fasterCratesController)
        {
            CrateSpawnController = new CrateSpawnController(this, gameDataContext, fasterCratesController);
            CrateOpenerController = new CrateOpenerController(this, gameDataContext);
            var specialBuildingController = new SpecialBuildingController(CrateSpawnController);
            var mergeComboController = new MergeComboController();
            GameController = new GameController(this, specialBuildingController);
            GameController.BuildingMergeEvent += mergeComboController.OnMerge;
            var draggingController = new DraggingController(this);
            draggingController.AddDragHandler(GameController);
            BackgroundSpawnController = new BackgroundSpawnController(worlds, Type, CrateSpawnController, gameDataContext);
            GiftBoxReplenishController = new GiftBoxReplenishController(gameDataContext, Type);
            Systems.AddRange(new ISystem[] { CrateSpawnController, CrateOpenerController, specialBuildingController,
                mergeComboController, draggingController, new SoftCurrencyGenerationController(this, gameDataContext),
                BackgroundSpawnController, GiftBoxReplenishController });
            if (Type == WorldType.First)
            {
                Systems.Add(new TutorialScriptLibrary(CrateSpawnController, GridController, NavigationController, MergeCityNavigationController, gameDataContext));
            }
            else if (Type == WorldType.Second)
            {
                PartyHouseController = new PartyHouseController(this);
            }
            else
            {
                FrozenHouseController = new FrozenHouseController(this);
            }
        }

        /// <summary>
        /// Told of every land's level change: this land opens when the land before it reaches the
        /// activation level, and shows the hint arrow when that happens in play.
        /// </summary>
        public void OnActivateHandler(int oldLevel, int level, WorldType worldType)
        {
            if (IsActive || (int) worldType != (int) Type - 1 || level < SunsetWorldActivationLevel)
            {
                return;
            }
            IsActive = true;
            IDataStore database = ServiceLocator.Instance.GetService<IDataStore>();
            string arrowKey = Type == WorldType.Second ? "showSunsetButtonArrow" : "showWinterButtonArrow";
            if (oldLevel < SunsetWorldActivationLevel)
            {
                database.SetBool(arrowKey, true);
            }
            gameDataContext.UpdateWorldButtons(true);
            if (Type == WorldType.Second)
            {
                gameDataContext.UpdateSunsetWorldButtons(true);
                gameDataContext.UpdateSunsetButtonAnimation(database.GetBool(arrowKey));
            }
            else
            {
                gameDataContext.UpdateWinterWorldButtons(true);
                gameDataContext.UpdateWinterButtonAnimation(database.GetBool(arrowKey));
            }
        }

        public IEnumerable<Entity> GetAllBuildingEntities()
        {
            return WorldManager.GetAllBuildingEntities(Type);
        }

        public List<Entity> GetAllCrateEntities()
        {
            return WorldManager.GetAllCrateEntities(Type);
        }

        public List<Entity> GetAllEntities()
        {
            return WorldManager.GetAllEntities(Type);
        }

        public int GetCrateCount(WorldType type)
        {
            return WorldManager.GetAllCrateEntities(type).Count;
        }

        /// <summary>
        /// The real level of the first land at which the second one opens.
        /// </summary>
        public static int SunsetWorldActivationLevel = 5;

        public static event WorldChangeEvent WorldChangeEventHandler;

        private static WorldType activeWorld = WorldType.First;

        /// <summary>
        /// Setting another land raises WorldChangeEventHandler with the land left.
        /// </summary>
        public static WorldType ActiveWorld
        {
            get { return activeWorld; }
            set
            {
                WorldType oldType = activeWorld;
                activeWorld = value;
                if (oldType != value && WorldChangeEventHandler != null)
                {
                    WorldChangeEventHandler(oldType);
                }
            }
        }

        /// <summary>
        /// The suffix of the active land's names: empty for the first land, else the separator and
        /// the land's name, as in "_second".
        /// </summary>
        public static string GetWorldTypeString(string separator)
        {
            return activeWorld == WorldType.First ? string.Empty : separator + activeWorld.ToString().ToLower();
        }
    }
}
