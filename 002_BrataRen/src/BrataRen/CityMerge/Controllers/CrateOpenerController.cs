/*
 * Opens a crate when the player presses on it. A left mouse down casts a ray into the Crate layer
 * and finds the entity behind the hit object; if it is a crate of this world, its crate and shake
 * components are removed. A mystery box goes to the mystery panel, which calls back into
 * OpenCrateAndShowBuilding, while a plain crate opens at once. Opening builds the entity, grants
 * experience, unlocks cells, lowers the stored crate count, announces new buildings, plays sound
 * and effects, persists the map and raises both events.
 */
using Entitas;
using Entitas.Unity;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using Game.Scripts.Controllers.GAchievement;
using Game.Scripts.Data.GAchievement;

namespace BrataRen.CityMerge.Controllers
{
    public class CrateOpenerController : IActionReceiver, IInitializeSystem
    {
        private DataProvider dataProvider;

        private readonly World _world;
        private GameDataContext gameDataContext;
        /// <summary>
        /// Stored on each trigger so GetSelectedCrate can tell whether the press landed on UI.
        /// </summary>
        EventSystem currentEventSystem;

        
        /// <summary>
        /// Static, so it fires for a crate opened in any world; CrateOpenEvent belongs to one
        /// instance.
        /// </summary>
        public delegate void TutorialOpenCrate();
        public static event TutorialOpenCrate OnTutorialCrateOpen;
        public event CrateOpenEvent CrateOpenEvent;

        public CrateOpenerController(World world, GameDataContext gameDataContext)
        {
            _world = world;
            this.gameDataContext = gameDataContext;
        }

        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            Singleton<InputManager>.Inst.BindReceiver("LeftMouseDown", this);
        }

        /// <summary>
        /// Returns true only when the press opened a crate or handed it to the mystery panel.
        /// </summary>
        public bool OnActionTrigger(string actionID, EventSystem current)
        {
            currentEventSystem = current;
            if (actionID == "LeftMouseDown")
            {
                return HandleLeftMouseDown();
            }
            return false;
        }

        /// <summary>
        /// Releases are always reported as handled.
        /// </summary>
        public bool OnActionEnd(string actionID, EventSystem current)
        {
            return true;
        }

        private bool HandleLeftMouseDown()
        {
            GameObject target = GetSelectedCrate();

            if (target != null)
            {
                Entity entity = _world.WorldManager.GetEntityWithView(target);

                if (entity != null && entity.hasCrate && entity.world.WorldType == _world.Type)
                {
                    BuildingVO buildingData = entity.crate.buildingData;
                    
                    // Read before RemoveCrate, because the crate component holds it.
                    bool wasPurchased = entity.crate.wasPurchased;

                    // With the crate gone, another press on the same entity fails the hasCrate
                    // check, even while the mystery panel is open.
                    entity.RemoveCrate();

                    if (entity.hasShake)
                    {
                        entity.RemoveShake();
                    }
                
                    if (entity.hasMysteryBox)
                    {
                        // The mystery box component stays on the entity until ShowFX removes it.
                        // The achievement counts when the panel opens, not when its callback runs.
                        MysteryBoxPanelController panelController = _world.NavigationController.GetController<MysteryBoxPanelController>();
                        
                        panelController.PassBuildingEntity(entity, _world.Type);
                        _world.NavigationController.PushView("mystery_panel", false);
                        panelController.SetCallBack(OpenCrateAndShowBuilding);
                        
                        
                        AchievementManager.Instance.Update(AchievementType.UnboxMystery, _world.Type);
                        
                    }
                    else
                    {
                        // A plain crate gets the purchase experience only if its wasPurchased flag
                        // was set.
                        OpenCrateAndShowBuilding(wasPurchased, buildingData, entity, "crateOpenFX");
                        AchievementManager.Instance.Update(AchievementType.UnboxCrate, _world.Type);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The flag chooses expGainOnPurchase over expGain. Building properties and the prefab are
        /// added before PositionEntity places the entity. The map is persisted only after the
        /// count, unlock record and effects are done.
        /// </summary>
        private void OpenCrateAndShowBuilding(bool wasPurchasedOrMystery, BuildingVO buildingData, Entity entity, string fx)
        {
            buildingData.AddBuildingProperties(entity);
            buildingData.LoadBuildingPrefabForEntity(entity);

            _world.GridController.PositionEntity(entity, true);

            if (wasPurchasedOrMystery)
            {
                dataProvider.GainExperience(buildingData.expGainOnPurchase, _world.Type);
            }
            else
            {
                dataProvider.GainExperience(buildingData.expGain, _world.Type);
            }

            _world.GridController.TryUnlockCells();

            // The stored count drops by one for each opened crate, mystery boxes included.
            DecreaseCrateCount();

            AddUnlockedBuilding(entity, buildingData);

            AudioController.Inst.PlayEffect("crateOpened");
            // The XP flight shows only when expGain is positive.
            ShowFX(entity, fx, buildingData.expGain > 0);
            
            _world.WorldManager.PersistMapChanges();

            if (OnTutorialCrateOpen != null)
            {
                OnTutorialCrateOpen();
            }
            
            OnCrateOpenEvent(entity);
        
        }

        /// <summary>
        /// The new-building panel opens only when DataProvider reports the id as newly added; image
        /// and name go to the data context before the panel is pushed.
        /// </summary>
        private void AddUnlockedBuilding(Entity entity, BuildingVO buildingData)
        {
            // Keep a record of the buildings the player has
            if (dataProvider.AddUnlockedBuilding(entity.building.id, _world.Type))
            {
                // Ignore homes below level 1
                if (entity.building.level <= 0 && entity.building.buildingType == BuildingType.Residential)
                {
                    return;
                }

                Sprite buildingimage = BuildingImageFactory.Instance.GetBuildingImage(buildingData.level,buildingData.worldType);
                
                gameDataContext.SetDiscroveredBuilding(buildingimage, buildingData.displayName);
                _world.NavigationController.PushView("new_building_panel", false);
            
            }
        }

        /// <summary>
        /// Places a pooled effect on the building. With showExpFX, an XP object flies to the
        /// experience bar pivot over expFXTime and is hidden expFXTime after it arrives, and the
        /// XpIcon pulses when the flight ends.
        /// </summary>
        private void ShowFX(Entity entity, string fxId, bool showExpFX)
        {
            GameObject fx = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject(fxId);
            fx.transform.position = entity.view.view.transform.position;
            
            if (entity.hasMysteryBox)
            {
                // Removed only now, after opening, so the mystery panel could still read it.
                entity.RemoveMysteryBox();
            }
            
            if (showExpFX)
            {
                float movementTime = dataProvider.GetSingleData<GameConfig>("Data/gameConfig").expFXTime;
                
                var xpFX = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("xpFX");

                xpFX.transform.position = entity.view.view.transform.position;

                LeanTween.move(xpFX, GameObject.FindGameObjectWithTag("ExperienceBarPivot").transform.position,
                    movementTime).setOnComplete(
                    () => { LeanTween.delayedCall(movementTime, () => { xpFX.SetActive(false); }); });

                LeanTween.delayedCall(movementTime, () =>
                {
                    var icon = GameObject.FindGameObjectWithTag("XpIcon");
                    // Cancelling and resetting the scale keep pulses from overlapping crates from
                    // stacking; each pulse goes from 1 to 2 in 0.15 s and back in 0.15 s.
                    LeanTween.cancel(icon);

                    icon.transform.localScale = Vector3.one;
                    LeanTween.scale(icon, Vector3.one *2, 0.15f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
                    {
                        LeanTween.scale(icon, Vector3.one, 0.15f).setEase(LeanTweenType.easeInCubic);
                    });
                });
            }
        }

        /// <summary>
        /// Reads, decrements and writes back the stored count, with no floor at zero.
        /// </summary>
        private void DecreaseCrateCount()
        {
            int crateCount = dataProvider.GetSingleData<int>("crate_count");
            crateCount--;
            dataProvider.OverrideData("crate_count", crateCount);
        }

        private GameObject GetSelectedCrate()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            
            RaycastHit hit = new RaycastHit();
            // The mask is a single bit at the Crate layer index, so only crate colliders can be
            // hit.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Crate")))
            {
                Entity entity = _world.WorldManager.GetEntityWithView(hit.transform.gameObject);
                if (entity != null)
                {
                  
                    // A crate on a temp-locked cell, or a press over UI, counts as no hit.
                    if (_world.GridController.IsCellTempLocked(entity.grid.gridPosition) || Utils.IsUIObject(currentEventSystem))
                    {
                         
                        return null;
                    }
                }

                // An object with no entity is still returned; HandleLeftMouseDown then finds no
                // entity and reports the press as unhandled.
                return hit.transform.gameObject;
            }
            return null;
        }

        protected virtual void OnCrateOpenEvent(Entity building)
        {
            // Copying the delegate to a local keeps it from changing between the null check and
            // the call.
            CrateOpenEvent handler = CrateOpenEvent;
            if (handler != null) handler(building);
        }
        

    }
}
