using System;

namespace Game.Scripts.Data.GAchievement
{
    /// <summary>
    /// Saved progress of one achievement, joined to its definition by Id.
    /// </summary>
    [Serializable]
    public class PlayerAchievementData
    {
        public int Id;
        public AchievementState State;
        public double Value;
    }
}
