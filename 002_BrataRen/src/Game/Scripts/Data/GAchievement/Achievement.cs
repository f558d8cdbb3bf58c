using System.Collections.Generic;
using BrataRen.CityMerge.WorldArea;

namespace Game.Scripts.Data.GAchievement
{
    /// <summary>
    /// One achievement tier. Tiers of the same Type and World follow in list order; Reward is paid
    /// as that many seconds of the world's income. A prerequisite of -1 hides the achievement.
    /// </summary>
    public class Achievement
    {
        public int Id;
        public string Name;
        public string Description;
        public AchievementType Type;
        public WorldType World;
        public double Target;
        public double Reward;
        public List<int> Prerequisites;
    }

    public class AchievementList
    {
        public List<Achievement> Achievements;
    }
}
