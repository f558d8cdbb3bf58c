/*
 * Tracks the game-world entities in worldEntities and gives each one an id from a static table of
 * 1000 slots. Every add or remove can rewrite the saved player map. PersistMapChanges rebuilds the
 * player's building lists from tracked building and crate entities and saves them through the
 * DataProvider, so Initialize must run before any persisting call. The remaining methods filter
 * tracked entities by component or world type, or search the game pool's grid group.
 */
using System;
using System.Collections.Generic;
using BrataRen.CityMerge.Components;

using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using Entitas;
using UnityEngine;

namespace BrataRen.CityMerge
{
	// A handler class that manages and track gameworld enttities within the main system
    public class WorldManager : IInitializeSystem, IExecuteSystem, IDragHandler
   	{
		/// <summary>
		/// Static, so id slots are shared by every WorldManager instance. True marks a slot as
		/// taken.
		/// </summary>
		private static readonly bool[] Ids = new bool[1000];
		private DataProvider dataProvider;
		public List<Entity> worldEntities = new	List<Entity>();

        public WorldManager() {}
        
       	public void Initialize()
        {
			dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

		public void Execute()
		{
			foreach (Entity wEntity in worldEntities)
			{
			}
		}
		
		public void DestroyEntity(Entity entity)
        {
			// Only the view GameObject and the pool entity are destroyed. The entity stays in
			// worldEntities and keeps its id slot until RemoveEntity releases them.
			if (Pools.sharedInstance.game.HasEntity (entity)) {
				GameObject.Destroy (entity.view.view);
				Pools.sharedInstance.game.DestroyEntity (entity);

			}
        }
		
		public void AddEntity(Entity entity, bool persistChange = true)
		{
			// Entities already tracked are ignored, so a second add neither takes an id nor
			// persists. The entity must have a view component.
			if (!worldEntities.Contains(entity))
			{				
				worldEntities.Add (entity);

				// The lowest free slot is requested before checking whether the entity already has
				// an id. With all 1000 slots taken, this throws even for an entity carrying its
				// own id.
				int availableId = GetAvailableId ();
				string id = "NONE";
				if (entity.view.entityId == -1) {						
					entity.view.entityId = availableId;					
					if (entity.hasCrate) {
						id = entity.crate.crateId;
					} else if (entity.hasMysteryBox) {
						id = entity.mysteryBox.crateId;
					} else if (entity.hasBuilding) {						
						id = entity.building.id;
					}
				}
				// The entity's own id: a fresh one, or the one its view already held.
				LockId (entity.view.entityId);
				if (persistChange) {
					PersistMapChanges ();
				}
			}
        }

		public void RemoveEntity(Entity entity, bool persistChange = true)
        {			
			// The id slot is freed only when the entity still has a view component.
			if (worldEntities.Contains(entity))
			{				
				worldEntities.Remove (entity);
				if (entity.hasView) {
					UnLockId (entity.view.entityId);
				}
				if (persistChange) {
					PersistMapChanges ();
				}
			}
        }
		
		public List<T> GetEntities<T>() where T : Entity
        {
            List<T> entities = new List<T>();
            foreach (Entity entity in worldEntities)
            {
                T result = entity as T;
                if (result != null)
                {
                    entities.Add(result);
                }
            }

            return entities;
        }
		
		// Update the player map
		public void PersistMapChanges()
		{
			// Every world's building list is cleared first, so the saved map holds exactly the
			// currently tracked buildings and crates.
			PlayerData playerData = dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
			playerData.playerBuildings.Clear();
        	foreach(Game.Scripts.Data.PlayerNewWorldData playerNewWorldData in playerData.NewWorldData)
        	{
        	    playerNewWorldData.Buildings.Clear();
        	} 
			
			foreach (Entity entity in worldEntities) {
				if (entity.hasBuilding || entity.hasCrate) {
					playerData.AddPlayerBuilding(entity);
				}
			}						
			dataProvider.PersistData("Data/defaultPlayerData", playerData);
		}

		public Entity GetEntityWithView(GameObject view) {
			// Searches the pool's Grid group, not worldEntities, comparing view GameObjects by
			// reference. Returns null when none matches.
			var buildings = Pools.sharedInstance.game.GetGroup (GameMatcher.Grid).GetEntities ();
			foreach (Entity building in buildings) {
				if (building.view.view == view) {
					return building;
				}
			}
			return null;
		}

		public List<Entity> GetAllGridEntities(WorldArea.WorldType type)
        {
            List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasGrid) {	
					// Grid entities without a world component are skipped.
					if (entity.hasWorld && entity.world.WorldType == type) {
						resultEntities.Add(entity);
					}
                }
			}			
			return resultEntities;
        }

		public List<Entity> GetAllSoftCurrGenEntities()
		{
			List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasSoftCurrencyGenerator) {					
					resultEntities.Add(entity);					
				}
			}			
			return resultEntities;
		}

        public List<Entity> GetAllBuildingEntities(WorldArea.WorldType type)
        {
            List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasBuilding) {					
					// The world component is read without a check, so each tracked building entity
					// needs one.
					if (entity.world.WorldType == type) {
						resultEntities.Add(entity);
					}
				}
			}			
			return resultEntities;
        }

		public List<Entity> GetAllCrateEntities(WorldArea.WorldType type)
		{
			List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasCrate) {					
					// As above, each tracked crate entity needs a world component.
					if (entity.world.WorldType == type) {
						resultEntities.Add(entity);
					}
				}
			}			
			return resultEntities;
		}

		public List<Entity> GetAllEntities(WorldArea.WorldType type)
		{
			List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasWorld && entity.world.WorldType == type) {
					resultEntities.Add(entity);
				}
			}			
			return resultEntities;
		}


		public List<Entity> GetAllShakerEntities()
		{
			List<Entity> resultEntities = new List<Entity>();
			foreach (Entity entity in worldEntities)
			{				
				if (entity.hasShake) {					
					resultEntities.Add(entity);					
				}
			}			
			return resultEntities;
		}
        //Entity ids that track the unique ids of all entities in the game world
        public int GetAvailableId() {
		
			// Linear scan returning the lowest free slot. For example, with slots 0 and 1 taken
			// and 2 free, it returns 2.
			for (int i = 0; i < Ids.Length; i++) {
				if (!Ids[i]) {
					return i;
				}
			}		
			throw new Exception ("Not Available Entity Id!");
        }

		public void LockId(int id) {
			// An id of -1 marks an entity without one and is ignored. Any id of 1000 or more
			// throws IndexOutOfRangeException.
			if (id > -1) {
            	Ids [id] = true;
			}
        }

        public void UnLockId(int id) {
			if (id > -1) {
            	Ids [id] = false;
			}
        }
		
		public bool OnDragStart(Entity entity) {
			return false;
        }

        public bool OnDragEnd(Entity entity) {
            return false;
        }


    }
}
