/*
 * Accumulates progress toward one achievement's target and moves its state forward. Process only
 * counts while State is still the enum's default value. When Value reaches Target, it is clamped
 * to Target and NextState runs once, so progress never exceeds Target. An achievement whose
 * prerequisites contain -1 counts as hidden and never changes state.
 */
using System.Linq;
using Game.Scripts.Data.GAchievement;

namespace Game.Scripts.Controllers.GAchievement {
  public sealed class AchievementController {
    public AchievementController(Achievement achievement, double value, AchievementState state) {
      Achievement = achievement;
      Value = value;
      State = state;
    }

    public Achievement Achievement { get; private set; }
    public AchievementState State { get; private set; }
    public double Value { get; private set; }

    /// <summary>
    /// Returns false and adds nothing once the state has left its default value.
    /// </summary>
    public bool Process(double value) {
      if (State == default(AchievementState)) {
        Value += value;
        if (Value >= Achievement.Target) {
          Value = Achievement.Target;
          NextState();
        }

        return true;
      }

      return false;
    }

    public double[] GetProgress() {
      return new[] {Value, Achievement.Target};
    }

    public bool NextState() {
      if (State == AchievementState.Done || IsHidden()) return false;
      State = State + 1;
      return true;
    }

    public bool IsHidden() {
      return Achievement.Prerequisites.Contains(-1);
    }
  }
}
