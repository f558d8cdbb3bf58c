/*
 * Turns a crate description, read from JSON with its enum fields stored as names, into an Entitas
 * game entity carrying crate, shake, grid, view, world and, when one is found, animator
 * components. CrateEntityFromPlayerData looks up building data for a saved building, passes it to
 * CreateEntity, and then puts the grid at the saved position. CreateEntity adds the components and
 * ends by calling LoadBuildingPrefabForEntity, which can also be called alone to swap an entity's
 * view for a new instance of the prefab. The DataProvider is fetched from the service locator on
 * first use and then kept.
 */
using System;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace BrataRen.CityMerge
{
    public class CrateVO
    {
        private DataProvider _dataProvider;

        public String id;
        public string prefabPath;

        [JsonConverter(typeof(StringEnumConverter))]
        public CrateType crateType;

        [JsonConverter(typeof(StringEnumConverter))]
        public BuildingType buildingType;

        /// <summary>
        /// On first access this asks ServiceLocator for the DataProvider and caches it in
        /// _dataProvider, so the service must be registered before any entity is built.
        /// </summary>
        private DataProvider dataProvider
        {
            get { return _dataProvider ?? (_dataProvider = ServiceLocator.Instance.GetService<DataProvider>()); }
        }

        public Entitas.Entity CrateEntityFromPlayerData(PlayerBuilding playerBuilding)
        {
            var buildingDataByTypeAndLevel = dataProvider.GetBuildingDataByTypeAndLevel(playerBuilding.Type,playerBuilding.WorldType, playerBuilding.Level, false);
            // CreateEntity always adds a grid from the building data, so its position is replaced
            // with the saved one.
            var entity = CreateEntity(buildingDataByTypeAndLevel, false);

            if (!entity.hasGrid)
            {
                entity.AddGrid(buildingDataByTypeAndLevel.dimensions, playerBuilding.GridPosition);
            }
            else
            {
                entity.grid.gridPosition = playerBuilding.GridPosition;
            }

            return entity;
        }
        
        public Entitas.Entity CreateEntity(BuildingVO buildingData, bool wasPurchased)
        {
            var entity = Entitas.Pools.sharedInstance.game.CreateEntity();
            // The shake wait is read from the gameConfig data on each call. The second AddShake
            // argument is an absolute time: a wait of 2 at Time.time 10 gives 12.
            var crateShakeTime = dataProvider.GetSingleData<GameConfig>("Data/gameConfig", null).crateShakeWaitTime;
            
            // Mystery boxes get a MysteryBox component in addition to the Crate component below.
            if (crateType == CrateType.MysteryBox)
            {
                entity.AddMysteryBox(prefabPath,id);    
            }
            
            entity.AddCrate(id, prefabPath,buildingData,wasPurchased);
            entity.AddShake(crateShakeTime, Time.time + crateShakeTime);
            
            if (!entity.hasGrid)
            {
                entity.AddGrid(buildingData.dimensions, buildingData.gridPosition);
            }

            LoadBuildingPrefabForEntity(entity, buildingData.worldType);

            return entity;
        }
        

        public Entitas.Entity LoadBuildingPrefabForEntity(Entitas.Entity entity, WorldType worldType)
        {
            // -1 is passed when the entity had no view; otherwise the old view's entityId is
            // carried over to the replacement.
            var viewId = -1;
            if (entity.hasView)
            {
                viewId = entity.view.entityId;
                // The old object is destroyed and the component removed before AddView, because
                // Entitas throws when a component is added twice. The animator goes for the same
                // reason, since it pointed into the destroyed object.
                UnityEngine.GameObject.Destroy(entity.view.view);
                entity.RemoveView();
            }

            if (entity.hasAnimator)
            {
                entity.RemoveAnimator();
            }

            var gameObject = MonoBehaviour.Instantiate(Resources.Load<GameObject>(prefabPath));
            entity.AddView(gameObject, viewId);
            // An existing world is kept, so reloading a prefab never changes the entity's world
            // type.
            if (!entity.hasWorld)
            {
                entity.AddWorld(worldType);    
            }
            AddAnimator(entity);
            
            return entity;
        }
        
        private void AddAnimator(Entitas.Entity entity)
        {
            // GetComponentInChildren also checks the root object; a prefab without an Animator
            // simply gets no animator component.
            var animator = entity.view.view.GetComponentInChildren<UnityEngine.Animator>();
            if (animator != null)
            {
                entity.AddAnimator(animator);
            }
        }
    }
}
