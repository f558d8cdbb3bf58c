using System.Linq;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using Entitas;
using UnityEngine;

namespace BrataRen.CityMerge.Controllers
{
    public delegate void BuildingMergeEvent(Entity dragged, Entity collided);

    public delegate void BuildingMoveEvent(Entity building, CityIntVector2 oldPosition);

    public delegate void TutorialMerge();

    /// <summary>
    /// The rules of a drop on one land's board: on an equal building that is not at its last level
    /// the two merge into the next level, on a free open cell the entity moves, anywhere else it
    /// goes back to its cell.
    /// </summary>
    public class GameController : IDragHandler
    {
        public static event TutorialMerge OnTutorialMerge;
        public event BuildingMergeEvent BuildingMergeEvent;
        public event BuildingMoveEvent BuildingMoveEvent;

        private readonly World _world;
        private readonly SpecialBuildingController specialBuildingController;
        private readonly DataProvider dataProvider;

        public GameController(World world, SpecialBuildingController specialBuildingController)
        {
            _world = world;
            this.specialBuildingController = specialBuildingController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        /// <summary>
        /// Two buildings of one type and level merge, unless that level is the last.
        /// </summary>
        public static bool CanMerge(Entity dragged, Entity collided)
        {
            return dragged != collided && dragged.hasBuilding && collided.hasBuilding
                   && dragged.building.buildingType == collided.building.buildingType
                   && dragged.building.level == collided.building.level
                   && (int) ServiceLocator.Instance.GetService<DataProvider>().GetBuildingById(collided.building.id).maxMergeMult != 1;
        }

        public bool OnDragStart(Entity entity)
        {
            return true;
        }

        public bool OnDragEnd(Entity entity)
        {
            WGridController grid = _world.GridController;
            CityIntVector2 oldPosition = entity.grid.gridPosition;
            Cell cell = grid.GetNerbyCell(DraggingController.GetMouseTerrainPos());
            Entity collided = grid.GetEntity(cell.coordinate.x, cell.coordinate.y);
            if (collided != null && CanMerge(entity, collided))
            {
                Merge(entity, collided);
                return true;
            }

            bool canMove = collided == null && cell.isUnlocked && !cell.isTempLocked;
            CityIntVector2 target = canMove ? cell.coordinate : oldPosition;
            grid.LerpEntityToPosition(entity, target.x, target.y, false, null, LeanTweenType.easeOutQuad, 0.1f);
            if (canMove)
            {
                _world.WorldManager.PersistMapChanges();
                if (BuildingMoveEvent != null)
                {
                    BuildingMoveEvent(entity, oldPosition);
                }
            }
            return canMove;
        }

        /// <summary>
        /// The collided building becomes the next level and the dragged one leaves the board. The
        /// listeners hear of it before the dragged entity is destroyed.
        /// </summary>
        private void Merge(Entity dragged, Entity collided)
        {
            string mergeId = collided.building.id;
            BuildingVO next = dataProvider.GetBuildingDataByTypeAndLevel(collided.building.buildingType, _world.Type, collided.building.level + 1);
            _world.WorldManager.RemoveEntity(dragged, false);
            next.AddBuildingProperties(collided);
            _world.GridController.PositionEntity(collided, false);

            dataProvider.GainExperience(next.expGain, _world.Type);
            _world.GridController.TryUnlockCells();
            GameObject fx = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("mergeFX");
            fx.transform.position = collided.view.view.transform.position;
            _world.WorldManager.PersistMapChanges();
            if (dataProvider.AddUnlockedBuilding(next.id, _world.Type))
            {
                GameDataContext.Instance.SetDiscroveredBuilding(BuildingImageFactory.Instance.GetBuildingImage(next.level, next.worldType), next.displayName);
                _world.NavigationController.PushView("new_building_panel", false);
            }
            MergeTracker.Track(next.buildingType, next.id, next.level);

            if (BuildingMergeEvent != null)
            {
                BuildingMergeEvent(dragged, collided);
            }
            if (OnTutorialMerge != null)
            {
                OnTutorialMerge();
            }
            _world.WorldManager.DestroyEntity(dragged);
            if (dataProvider.GetCanSpawnSpecialBuilding())
            {
                specialBuildingController.TrySpawn(mergeId);
            }
        }

        /// <summary>
        /// The number of buildings on the land's board, for the analytics payload.
        /// </summary>
        public string GetTotalBuilding()
        {
            return _world.GetAllBuildingEntities().Count().ToString();
        }
    }
}
