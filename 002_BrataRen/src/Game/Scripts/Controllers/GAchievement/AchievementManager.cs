using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using Game.Scripts.Data.GAchievement;

namespace Game.Scripts.Controllers.GAchievement {
  /// <summary>
  /// Counts the progress of the achievements, kept in the player data. The achievements of one
  /// type and land are tiers taken in list order: progress goes to the first tier that is not
  /// done, and a finished tier waits in Claim until the player claims its reward, paid as Reward
  /// seconds of the land's raw income.
  /// </summary>
  public sealed class AchievementManager {
    private static AchievementManager instance;

    private readonly List<AchievementController> controllers = new List<AchievementController>();

    public event Action<bool> CanClaimAchievement;
    public event Action<Achievement, double> AchievementClaimEvent;

    public static AchievementManager Instance {
      get { return instance ?? (instance = new AchievementManager()); }
    }

    private static DataProvider DataProvider {
      get { return ServiceLocator.Instance.GetService<DataProvider>(); }
    }

    private AchievementManager() {
      var saved = DataProvider.GetSingleData<PlayerData>(DataProvider.PLAYER_DATA_PATH).Achievements;
      foreach (var achievement in DataProvider.GetSingleData<AchievementList>(DataProvider.ACHIEVEMENTS_PATH).Achievements) {
        var record = saved.FirstOrDefault(data => data.Id == achievement.Id);
        controllers.Add(record == null
          ? new AchievementController(achievement, 0, AchievementState.InProgress)
          : new AchievementController(achievement, record.Value, record.State));
      }
    }

    private AchievementController Current(AchievementType type, WorldType world) {
      return controllers.FirstOrDefault(c => c.Achievement.Type == type && c.Achievement.World == world && c.State != AchievementState.Done);
    }

    public void Update(AchievementType type, WorldType world, double value = 1, string source = "native") {
      var controller = Current(type, world);
      if (controller != null && controller.Process(value)) {
        UpdatePlayerData();
      }
    }

    /// <summary>
    /// Pays the tier of the type and land that waits in Claim and marks it done.
    /// </summary>
    public void Claim(AchievementType type, WorldType world) {
      var controller = Current(type, world);
      if (controller == null || controller.State != AchievementState.Claim) return;
      var reward = controller.Achievement.Reward * GetRawCurrencyPerSecond(world);
      DataProvider.AddSoftCurrency(reward, world);
      controller.NextState();
      if (AchievementClaimEvent != null) AchievementClaimEvent(controller.Achievement, reward);
      UpdatePlayerData();
    }

    /// <summary>
    /// The land's income per second from its buildings, before any boost.
    /// </summary>
    public double GetRawCurrencyPerSecond(WorldType world) {
      var playerData = DataProvider.GetSingleData<PlayerData>(DataProvider.PLAYER_DATA_PATH);
      double perSecond = 0;
      foreach (var building in playerData.NewWorldData[(int) world].Buildings.Where(b => !b.IsCrate && b.BuildingId != null)) {
        var data = DataProvider.GetBuildingById(building.BuildingId);
        if (data != null && data.softCurrencyGenPeriod > 0) perSecond += data.softCurrencyGen / data.softCurrencyGenPeriod;
      }
      return perSecond;
    }

    /// <summary>
    /// The progress and the target of the achievement.
    /// </summary>
    public double[] GetAchievementProgress(int id) {
      return controllers.First(c => c.Achievement.Id == id).GetProgress();
    }

    /// <summary>
    /// Writes every achievement's progress into the player data, saves it, and tells whether one
    /// can be claimed.
    /// </summary>
    public void UpdatePlayerData() {
      var playerData = DataProvider.GetSingleData<PlayerData>(DataProvider.PLAYER_DATA_PATH);
      foreach (var controller in controllers) {
        var record = playerData.Achievements.FirstOrDefault(data => data.Id == controller.Achievement.Id);
        if (record == null) {
          record = new PlayerAchievementData {Id = controller.Achievement.Id};
          playerData.Achievements.Add(record);
        }
        record.State = controller.State;
        record.Value = controller.Value;
      }
      playerData.IsDirty = true;
      DataProvider.PersistPlayerData();
      if (CanClaimAchievement != null) CanClaimAchievement(controllers.Any(c => c.State == AchievementState.Claim));
    }
  }
}
