/*
 * Runs the party-house mechanic for one world. The highest-level building becomes the party house,
 * and while the party is active, every building within one grid cell of it is flagged HavingFun,
 * animated, mirrored into the persisted player buildings and highlighted on the grid. Initialize
 * hooks the merge, move and crate-open events, and each one rescans through Refresh.
 * CheckForUpdate compares the stored PartyEndTime with the clock, sets IsActive, and while active
 * sends a note effect to a random partying building every 1.5 seconds. The IsActive setter turns
 * the party on by extending the timer and off by clearing every HavingFun flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entitas;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.CityMerge.Audio;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using UnityEngine;
using BrataRen.CityMerge;
using SRF;

namespace Game.Scripts.Controllers {
  public class PartyHouseController {
    /// <summary>
    /// Radius in grid cells on both axes. A value of 1 gives the 3x3 block centred on the party
    /// house, which is used both for the HavingFun set and for the highlighted cells.
    /// </summary>
    private const int AuraRange = 1;
    private readonly World _world;
    /// <summary>
    /// When set, CheckForUpdate returns at once, so neither the timer check nor the fireworks run.
    /// </summary>
    public bool Abort;
    private Entity _partyHouse;
    private bool _isReady;
    private bool _isActive;
    private readonly DataProvider _dataProvider;
    /// <summary>
    /// The house found before the latest Refresh. FindPartyHouse compares against it so the old
    /// house loses its view state and HavingFun flag when another building takes over.
    /// </summary>
    private Entity _oldPartyHouse;
    /// <summary>
    /// UTC ticks of the last note launch or of the last IsActive change. Left at 0, the first
    /// active check with no change in IsActive launches immediately.
    /// </summary>
    private long _launchFireWorkTime;

    public PartyHouseController(World world) {
      _world = world;
      _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
    }

    private bool IsActive {
      get { return _isActive; }
      // Side effects run only on a real change. Switching on keeps PartyEndTime in the future, and
      // switching off clears and persists every flag. The current house view is then updated, and
      // while FindPartyHouse is running this can still be the previous house.
      set {
        var oldActive = _isActive;
        _isActive = value;
        if (oldActive == _isActive) return;
        if (_isActive)
          UpdatePartyHouseTimer();
        else
          ClearPartyHouses();
        if (_partyHouse != null)
          _partyHouse.view.SetPartyHouse(_isActive);
      }
    }

    private void UpdatePartyHouseTimer() {
      var playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
      var ended = playerData.PartyEndTime;
      // An expired end time is pushed three years ahead, so CheckForUpdate, which treats now <=
      // PartyEndTime as active, keeps the party running. An end time that is still ahead is left
      // as is.
      if (ended < DateTime.Now.Ticks) {
        // 3 year
        _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").PartyEndTime =
          DateTime.Now.AddYears(3).Ticks;
      }
    }

    /// <summary>
    /// Picks the building with the highest level, and on a tie the first one met wins. Levels at or
    /// below 0 are never picked, so with none above 0 it returns null. For example, levels 2, 5, 5
    /// pick the first level-5 entity. _isReady is only ever set to true.
    /// </summary>
    private Entity FindPartyHouse() {
      Entity ph = null;
      var level = 0;
      var data = _world.GetAllBuildingEntities();
      if (data != null) {
        var buildingEntities = data as Entity[] ?? data.ToArray();
        foreach (var entity in buildingEntities) {
          if (entity.building.level <= level) continue;
          level = entity.building.level;
          ph = entity;
          _isReady = true;
        }
      }

      if (ph != null) {
        var building = _dataProvider.GetPlayerBuilding(ph.building.id, _world.Type);
        // A max-level house switches the party on through the setter, regardless of the timer.
        if (building.IsMaxLevel) IsActive = true;

        // Runs only when the house changed. The previous house is stripped, and the new one shows
        // either the idle play node (ready but inactive) or the party state.
        if (_oldPartyHouse != ph) {
          if (_oldPartyHouse != null) {
            _oldPartyHouse.view.RemovePartyHouse();
            _oldPartyHouse.partyHouse.HavingFun = false;
          }

          if (_isReady && !IsActive) // inactive
            ph.view.SetPlayNode(false);
          else
            ph.view.SetPartyHouse(IsActive);
        }
      }

      return ph;
    }

    private void OnMoveHandler(Entity building, CityIntVector2 oldposition) {
      // The lazy lookup gives Refresh a non-null previous house when none was cached.
      if (_partyHouse == null) _partyHouse = FindPartyHouse();
      Refresh();
    }

    private void OnMergeHandler(Entity dragged, Entity collided) {
      if (_partyHouse == null) _partyHouse = FindPartyHouse();

      if (_partyHouse != null) {
        // Merging into or with the party house while inactive switches the party on.
        if (!IsActive)
          if (dragged == _partyHouse || collided == _partyHouse) {
            IsActive = true;
            AudioController.Inst.PlayEffect("MergePartyHouse");
          }

        if (IsActive) {
          if (dragged == _partyHouse || collided == _partyHouse)
            AudioController.Inst.PlayEffect("MergePartyHouse");
        }
        Refresh();
      }
    }

    private void Refresh() {
      // The old house must be saved before the new lookup so FindPartyHouse can detect the change
      // and clean up the old one.
      _oldPartyHouse = _partyHouse;
      _partyHouse = FindPartyHouse();
      UpdatePartyHouses();
    }

    public void Initialize() {
      _world.GameController.BuildingMergeEvent += OnMergeHandler;
      _world.GameController.BuildingMoveEvent += OnMoveHandler;
      _world.CrateOpenerController.CrateOpenEvent += OnCrateOpenHandler;
      _partyHouse = FindPartyHouse();
      // The timer check runs first so IsActive reflects PartyEndTime before animations are
      // applied. Because the setter only clears on a change, an inactive house needs the explicit
      // clear to drop stale persisted flags.
      CheckForUpdate(true);
      if (!IsActive && _partyHouse != null) ClearPartyHouses();
      InitPartyHouses();
    }

    private void InitPartyHouses() {
      // Unlike UpdatePartyHouses, this does not require _isReady and only starts animations; it
      // never stops them. Entity and persisted flags are set from the current range and then
      // saved.
      if (_partyHouse != null && IsActive) {
        var result = _world.GetAllBuildingEntities();
        var enumerable = result as Entity[] ?? result.ToArray();
        var entityInRange = GetInRangeBuildings(enumerable);
        foreach (var entity in enumerable) {
          var inRange = entityInRange.Contains(entity);
          if (inRange)
            entity.view.SetPartyAnimation(true);
          entity.partyHouse.HavingFun = inRange;
        }

        var buildings = _dataProvider
          .GetSingleData<PlayerData>("Data/defaultPlayerData")
          .NewWorldData[(int) _world.Type].Buildings;
        foreach (var building in buildings) {
          building.HavingFun = false;
          foreach (var entity in entityInRange) {
            if (entity.view.entityId != building.EntityId) continue;
            building.HavingFun = true;
            break;
          }
        }

        _dataProvider.PersistPlayerData();
      }

      SetPartyParticle();
    }

    private void OnCrateOpenHandler(Entity building) {
      if (_partyHouse == null) _partyHouse = FindPartyHouse();
      Refresh();
    }

    public void CheckForUpdate(bool fromInit = false) {
      if (Abort) return;
      var ended = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData").PartyEndTime;

      // Negative while the end time is still ahead. For example, an end 10 minutes away gives
      // -600000 ms, so the party counts as active.
      var sinceEnd = DateTime.Now.Subtract(new DateTime(ended));
      var maxed = false;
      var oldActive = IsActive;
      if (_partyHouse != null && _partyHouse.hasBuilding && _partyHouse.hasPartyHouse) {
        var building = _dataProvider.GetPlayerBuilding(_partyHouse.building.id, _world.Type);
        if (building != null) maxed = building.IsMaxLevel;
      }

      // A maxed house skips this line, so its party stays on after the end time passes.
      if (_partyHouse == null || !maxed) IsActive = sinceEnd.TotalMilliseconds <= 0;
      // automatically party if max level
      if (IsActive != oldActive)
        _launchFireWorkTime = DateTime.UtcNow.Ticks;
      else {
        // With the state unchanged and active, at most one note fires per 1.5 seconds. A state
        // change only restarts the wait.
        if (IsActive) {
          var seconds = DateTime.UtcNow.Subtract(new DateTime(_launchFireWorkTime)).TotalSeconds;
          if (seconds > 1.5d) {
            _launchFireWorkTime =
              DateTime.UtcNow.Ticks;
            var item = DetectTheTarget();
            if (item != null)
              LaunchTheFireWork(item
                .view.view.transform.position);
          }
        }
      }
    }

    /// <summary>
    /// Places a pooled floating-notes effect and a merge burst at the house, one unit along z from
    /// the camera. A pooled noteFX then flies from the house to the destination in one second and
    /// is hidden one second after it arrives. Scales follow the orthographic size, so a size of 8
    /// gives the burst 0.8 and the note 1.0.
    /// </summary>
    private void LaunchTheFireWork(Vector3 destination) {
      if (_partyHouse != null) {
        var origin = _partyHouse.view.view.transform.position;
        var fx = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("floatingPartyNotesFX");
        GameObject icon = null;
        if (fx != null)
          icon = fx.GetComponent<FloatingGameObject>().partyNoteObj;
        if (icon != null) {
          var partymerge = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("partyMergeFX");

          var v = origin;
          v.z = Camera.main.transform.position.z + 1.0f;

          fx.transform.position = v;
          fx.transform.localScale = Vector3.one / 10.0f * Camera.main.orthographicSize;
          var floatingPartyNotes = fx.GetComponent<FloatingGameObject>();

          if (floatingPartyNotes.partyNoteObj != null) {
            floatingPartyNotes.partyNoteObj.SetActive(false);
          }

          floatingPartyNotes.SetImageType(Utils.FloatingGameObjectType.PartyNote);
          floatingPartyNotes.Animate();

          partymerge.transform.position = v;
          partymerge.transform.localScale = Vector3.one / 10.0f * Camera.main.orthographicSize;

          const float movementTime = 1.0f;
          var xpFX = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("noteFX");
          xpFX.transform.position = origin;
          xpFX.transform.localScale = (Vector3.one / 8.0f) * Camera.main.orthographicSize;
          LeanTween.move(xpFX, destination, movementTime).setOnComplete(() => {
            LeanTween.delayedCall(movementTime, () => { xpFX.SetActive(false); });
          });

          // After the one-second flight, the icon's running tweens are cancelled and it pulses
          // from scale 1 to 2 and back, 0.15 seconds each way.
          LeanTween.delayedCall(movementTime, () => {
            LeanTween.cancel(icon);
            icon.transform.localScale = Vector3.one;
            LeanTween.scale(icon, Vector3.one * 2, 0.15f).setEase(LeanTweenType.easeOutCubic)
              .setOnComplete(() => { LeanTween.scale(icon, Vector3.one, 0.15f).setEase(LeanTweenType.easeInCubic); });
          });
        }
      }
    }

    /// <summary>
    /// Picks randomly among the flagged buildings other than the house. When none qualify, the
    /// caller gets null and skips the launch.
    /// </summary>
    private Entity DetectTheTarget() {
      Entity target = null;
      if (_partyHouse != null) {
        var result = _world.GetAllBuildingEntities();
        var enumerable = result as Entity[] ?? result.ToArray();
        target = enumerable
          .Where(entity => _partyHouse != entity && entity.hasPartyHouse && entity.partyHouse.HavingFun)
          .ToList()
          .RandomOrDefault();
      }

      return target;
    }

    private void UpdatePartyHouses() {
      // Only entities newly entering range start animating, so repeated refreshes don't restart
      // running animations, while entities out of range lose theirs. Persisted buildings copy the
      // in-range set by matching EntityId, and all others are reset to false before saving.
      if (!_isReady || !IsActive) return;
      var result = _world.GetAllBuildingEntities();
      var enumerable = result as Entity[] ?? result.ToArray();
      var entityInRange = GetInRangeBuildings(enumerable);
      var buildings = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
        .NewWorldData[(int) _world.Type].Buildings;
      foreach (var entity in enumerable) {
        var inRange = entityInRange.Contains(entity);
        if (inRange) {
          if (!entity.partyHouse.HavingFun) entity.view.SetPartyAnimation(true);
        }
        else { entity.view.SetPartyAnimation(false); }

        entity.partyHouse.HavingFun = inRange;
      }

      foreach (var building in buildings) {
        building.HavingFun = false;
        foreach (var entity in entityInRange) {
          if (entity.view.entityId != building.EntityId) continue;
          building.HavingFun = true;
          break;
        }
      }

      _dataProvider.PersistPlayerData();
      SetPartyParticle();
    }

    private void ClearPartyHouses() {
      var result = _world.GetAllBuildingEntities();
      var enumerable = result as Entity[] ?? result.ToArray();
      var buildings = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData")
        .NewWorldData[(int) _world.Type].Buildings;
      foreach (var entity in enumerable) {
        // Every entity's flag is reset, but only the partying ones get their animation stopped.
        if (entity.hasPartyHouse && entity.partyHouse.HavingFun) entity.view.SetPartyAnimation(false);
        entity.partyHouse.HavingFun = false;
      }

      foreach (var building in buildings) building.HavingFun = false;

      _dataProvider.PersistPlayerData();
    }

    /// <summary>
    /// Keeps entities inside the inclusive square around the house, excluding crates and mystery
    /// boxes, and includes the house itself. For example, a house at (4,7) accepts x 3..5 and y
    /// 6..8. It reads _partyHouse directly, so callers need a house.
    /// </summary>
    private List<Entity> GetInRangeBuildings(IEnumerable<Entity> entities) {
      var xLow = _partyHouse.grid.gridPosition.x - AuraRange;
      var xHigh = _partyHouse.grid.gridPosition.x + AuraRange;
      var yLow = _partyHouse.grid.gridPosition.y - AuraRange;
      var yHigh = _partyHouse.grid.gridPosition.y + AuraRange;
      return entities.Where(entity => entity.hasCrate == false && entity.hasMysteryBox == false)
        .Select(entity => new {entity, X = entity.grid.gridPosition.x})
        .Select(@t => new {@t, Y = @t.entity.grid.gridPosition.y})
        .Where(@t => @t.t.X <= xHigh && @t.t.X >= xLow && @t.Y <= yHigh && @t.Y >= yLow)
        .Select(@t => @t.t.entity)
        .ToList();
    }

    public void OnBetterCratesPurchased(BetterCrateType type) {
      if (_partyHouse == null) _partyHouse = FindPartyHouse();
      Refresh();
    }

    /// <summary>
    /// Highlights exactly the cells from GetPartyCells and unhighlights every other cell. With no
    /// house or an inactive party, the cells are left unchanged.
    /// </summary>
    private void SetPartyParticle() {
      if (_partyHouse == null || !IsActive) return;
      var changeList = _world.GridController.GetPartyCells(AuraRange, _partyHouse.grid.gridPosition);
      foreach (var item in _world.GridController.Cells) {
        var cell = item.view.GetComponent<GridCellController>();
        cell.SetAsPartyHouse(changeList.Contains(item));
      }
    }
  }
}
