/*
 * Defines the data records for buildings and spawning, and turns a BuildingVO into a game entity.
 * BuildingImageFactory loads itself once from Resources and picks sprites by world and level.
 * AddBuildingProperties replaces the entity's building-related components with fresh ones built
 * from the VO and keeps any existing grid. It then calls LoadBuildingPrefabForEntity, which
 * destroys the old view, instantiates the matching prefab, and attaches view, world and animator
 * components. CreateEntity and CreateEntityFromPlayerBuilding first create a new entity in the
 * shared game pool and then run this path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.CityMerge
{

    public class BuildingData
    {
        public List<BuildingVO> buildingData;
    }

    [CreateAssetMenu]
    public class BuildingImageFactory : ScriptableObject
    {
        [SerializeField]
        Sprite[] buildingImageFirstWorld;
        [SerializeField]
        Sprite[] buildingImageSecondWorld;
        [SerializeField]
        Sprite[] buildingImageThirdWorld;

        private static BuildingImageFactory instance;

        private BuildingImageFactory() { }

        public static BuildingImageFactory Instance
        {
            get
            {
                // Cached after the first successful load. If no asset named BuildingImageFactory
                // is found, the result stays null and the next access tries again.
                return instance ?? (instance = Resources.Load<BuildingImageFactory>("BuildingImageFactory"));
            }
        }

        /// <summary>
        /// buildingLevel is used directly as an array index, so it must fall in 0..length-1 of the
        /// chosen world's array. Any world type other than First, Second or Third returns null.
        /// </summary>
        public Sprite GetBuildingImage(int buildingLevel, WorldArea.WorldType worldType)
        {
            Sprite sprite = null;
            switch (worldType)
            {
                case WorldArea.WorldType.First:
                    sprite = buildingImageFirstWorld[buildingLevel];
                    break;
                case WorldArea.WorldType.Second:
                    sprite = buildingImageSecondWorld[buildingLevel];
                    break;
                case WorldArea.WorldType.Third:
                    sprite = buildingImageThirdWorld[buildingLevel];
                    break;
                default:
                    break;
            }

            return sprite;
        }
    }

    public class BuildingSpawnChance
    {
        public string mergeId;
        public float spawnChance;
    }

    public class BuildingSpawnChanceRoot
    {
        public List<BuildingSpawnChance> buildingSpawnChance;
    }

    [Serializable]
    public class BuildingSpawning
    {
        public Cargo[] buildings;
    }

    public class BuildingSpawnResult
    {
        public string mergeId;
        public string resultId;
        public float weight;
        public int minLevel;
    }

    public class BuildingSpawnResultRoot
    {
        public List<BuildingSpawnResult> buildingSpawnResult;
    }
    public class BuildingVO
    {
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BuildingType buildingType;
        public string id;
        public string displayName;
        public string description;
        public string prefabPath;
        public string shopImage;
        public string shopImageLocked;
        public int level;
        public float softCurrencyGen;
        public float softCurrencyGenPeriod;
        public int expGain;
        public int expGainOnPurchase;
        public string purchaseUnlockCondition;
        public float baseUpgradeCost;
        public float upgradeCostIncreasePerPurchase;
        public float maxMergeMult;
        public CityIntVector2 dimensions;
        public CityIntVector2 gridPosition;
        public WorldArea.WorldType worldType;
        public int freezeTime;

        Data.DataProvider _dataProvider;
        /// <summary>
        /// Looked up through the service locator on first read and cached afterwards.
        /// </summary>
        Data.DataProvider dataProvider {
            get {
                if (_dataProvider == null) {
                    _dataProvider = Framework.Services.ServiceLocator.Instance.GetService<Data.DataProvider>();
                }
                return _dataProvider;
            }
        }

        public Entitas.Entity CreateEntity()
        {
            Entitas.Entity entity = Entitas.Pools.sharedInstance.game.CreateEntity();

            return AddBuildingProperties(entity);
        }

        public Entitas.Entity AddBuildingProperties(Entitas.Entity entity, bool wasPurchased = false)
        {
            // Existing components are removed first because Entitas throws when adding a component
            // the entity already has. This lets the method rebuild an entity that already exists.
            if (entity.hasBuilding)
            {
                entity.RemoveBuilding();
            }
            if (entity.hasExperience)
            {
                entity.RemoveExperience();
            }
            if (entity.hasSoftCurrencyGenerator)
            {
                entity.RemoveSoftCurrencyGenerator();
            }
            if (entity.hasPartyHouse)
            {
                entity.RemovePartyHouse();
            }
            if (entity.hasFrozenHouse)
            {
                entity.RemoveFrozenHouse();
            }

            entity.AddBuilding(
                buildingType,
                id,
                level,
                prefabPath
            );
            entity.AddExperience(expGain);
            // Party and frozen state always restart at false and 0, 0; earlier values are not
            // carried over.
            entity.AddPartyHouse(false);
            entity.AddFrozenHouse(0, 0);

            //Only add a Grid Component if this entity does not already have one
            if (!entity.hasGrid)
            {
                // Keeping an existing grid leaves the entity at its current board position. Only
                // entities without a grid take their position from the VO.
                entity.AddGrid(dimensions, gridPosition);
            }

            // The first payout is due one period from now, e.g. Time.time 100 with a period of 5
            // gives 105.
            entity.AddSoftCurrencyGenerator(
                softCurrencyGen,
                softCurrencyGenPeriod,
                Time.time + softCurrencyGenPeriod);

            LoadBuildingPrefabForEntity(entity);

            return entity;
        }

        public Entitas.Entity CreateEntityFromPlayerBuilding(Data.PlayerBuilding playerBuilding)
        {
            Entitas.Entity entity = CreateEntity();
            // Replaces the fresh timer so saved progress carries over: Time.time 100 with 3
            // seconds remaining gives 103.
            entity.softCurrencyGenerator.nextSoftCurrGenTime = Time.time + playerBuilding.CurrGenSpawnTimeRemaining;

            return entity;
        }

        public Entitas.Entity LoadBuildingPrefabForEntity(Entitas.Entity entity)
        {
            // Stays -1 when there was no previous view. Otherwise the old view's entityId moves to
            // the new view.
            int matchedEntityId = -1;
            if (entity.hasView)
            {
                matchedEntityId = entity.view.entityId;
                GameObject.Destroy(entity.view.view);
                entity.RemoveView();
            }

            if (entity.hasAnimator)
            {
                entity.RemoveAnimator();
            }

            string prefabPath = string.Empty;

            // The prefab source is chosen in order: mystery box, then crate, then the building
            // component.
            if (entity.hasMysteryBox)
            {
                prefabPath = entity.mysteryBox.prefabPath;
            }
            else if (entity.hasCrate)
            {
                prefabPath = entity.crate.cratePrefabPath;
            }
            else
            {
                prefabPath = entity.building.prefabPath;
            }

            // Resources.Load returns null for a path with no asset, and Instantiate then throws,
            // so prefabPath must name a prefab under a Resources folder.
            GameObject building = GameObject.Instantiate(Resources.Load<GameObject>(prefabPath));
            entity.AddView(building, matchedEntityId);

            if (!entity.hasWorld)
            {
                // The world is set only once, so a reloaded entity keeps its first world type.
                entity.AddWorld(this.worldType);
            }

            //adds animator component if there is one on the prefab
            AddAnimator(entity);

            return entity;
        }

        /// <summary>
        /// Checks if the view has an animator and adds an animator if one is present.
        /// </summary>
        private void AddAnimator(Entitas.Entity entity)
        {
            // Searches the instantiated prefab and its children and takes the first Animator
            // found.
            var anim = entity.view.view.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                entity.AddAnimator(anim);
            }
        }
    }

    [Serializable]
    public class Cargo
    {
        public float weight;
        public BuildingType type;
        public int level;
    }
}
