/*
 * Drives a timed starter-pack offer as a singleton system. Each Execute, once the state is past
 * None, compares the clock with EndTime: if it has expired, the state advances; otherwise the
 * remaining time goes to the UI. NextState steps through the states, opens a new 24-hour window,
 * runs the state's handler and persists player data. Initialize must run before Execute or
 * NextState, because both read the player data it loads.
 */
using System;
using Entitas;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using UnityEngine;

namespace Game.Scripts.Controllers {
  public class StarterPackController : IInitializeSystem, IExecuteSystem, IPauseListener, ISystem {
    private const string QuitTimeKey = "quit_time";
    /// <summary>
    /// Hours per state, indexed by the state's integer value. States must therefore map to 0
    /// through 3, or NextState throws IndexOutOfRangeException.
    /// </summary>
    private readonly int[] _durations = {24, 24, 24, 24};
    private readonly GameDataContext _gameDataContext;
    private readonly DataProvider _dataProvider;
    private readonly MergeCityNavigationController _navigationController;
    private bool _isActive;
    private PlayerData _playerData;
    private static StarterPackController _instance;
    private DateTime _endTime;
    private long _lastExecuteTime = -1;

    private StarterPackController(GameDataContext gameDataContext, DataProvider dataProvider,
      MergeCityNavigationController navigationController) {
      _dataProvider = dataProvider;
      _gameDataContext = gameDataContext;
      _navigationController = navigationController;
    }

    public static StarterPackController Instance {
      get { return _instance; }
    }

    private DateTime EndTime {
      get { return _endTime; }
      // Every assignment also stores the ticks in player data, which NextState later persists.
      set {
        _endTime = value;
        _playerData.StarterPackData.EndTime = _endTime.Ticks;
      }
    }

    public static StarterPackController CreateStarterpackController(
      GameDataContext gameDataContext,
      DataProvider dataProvider,
      MergeCityNavigationController navigationController) {
      // Later calls return the first instance and ignore their arguments.
      return _instance ?? (_instance = new StarterPackController(gameDataContext,
               dataProvider,
               navigationController));
    }

    public void Initialize() {
      _isActive = true;
      _playerData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
      // A stored 0 means no window exists yet, so EndTime starts at now and any active state
      // expires on the first Execute.
      if (_playerData.StarterPackData.EndTime == 0)
        EndTime = DateTime.Now;
      else
        EndTime = new DateTime(_playerData.StarterPackData.EndTime);

      _gameDataContext.UpdateStarterpackButtonActive();
      Debug.Log("starter pack start");
    }

    public void Execute() {
      if (!_isActive) return;
      if (_lastExecuteTime != -1 &&
        DateTime.Now.Subtract(new DateTime(_lastExecuteTime)).TotalMilliseconds <= 500) return;
      if (_playerData.StarterPackData.State == StarterPackState.None) return;
      // Being zero or more milliseconds past EndTime counts as expired.
      if ((DateTime.Now - EndTime).TotalMilliseconds >= 0.0) {
        NextState();
        return;
      }

      _gameDataContext.UpdateStarterpackTimerRemaining((EndTime - DateTime.Now));
      return;
    }

    public void OnApplicationPause(bool isPaused) {
      if (isPaused) return;
    }

    public void Start() {
      NextState();
    }

    public void NextState() {
      // States advance by one until LastChanceCooldown, which loops back to LastChance. LoopCount
      // cycles 1, 2, 3, 1; for example, 3 % 3 = 0, plus 1 gives 1.
      if (_playerData.StarterPackData.State != StarterPackState.LastChanceCooldown)
        _playerData.StarterPackData.State = _playerData.StarterPackData.State + 1;
      else {
        _playerData.StarterPackData.LoopCount %= 3;
        _playerData.StarterPackData.LoopCount += 1;
        _playerData.StarterPackData.State = StarterPackState.LastChance;
      }

      EndTime = DateTime.Now.AddHours(_durations[(int) _playerData.StarterPackData.State]);

      switch (_playerData.StarterPackData.State) {
        case StarterPackState.StarterPack:
          HandleStarterPack();
          break;
        case StarterPackState.CoolDown:
        case StarterPackState.LastChanceCooldown:
          HandleCoolDown();
          break;
        case StarterPackState.LastChance:
          HandleLastChance();
          break;
      }

      _dataProvider.PersistPlayerData();
    }

    private void HandleCoolDown() {
      _gameDataContext.UpdateStarterpackButtonActive();
    }

    private void HandleLastChance() {
      if (!_dataProvider.HasPurchasedStarterpack())
        _gameDataContext.UpdateStarterpackButtonActive();
      else _gameDataContext.UpdateStarterpackButtonActive();
    }

    private void HandleStarterPack() {
      // The panel opens only the first time, and NextState persists the flag afterwards.
      if (_playerData.StarterPackData.IsShowStarterPack) return;
      _gameDataContext.UpdateStarterpackButtonActive();
      _navigationController.PushView("starter_pack_panel");
      _playerData.StarterPackData.IsShowStarterPack = true;
    }
  }
}
