namespace Game.Scripts.Data.GAchievement
{
    /// <summary>
    /// What an achievement counts.
    /// </summary>
    public enum AchievementType
    {
        Tap,
        UnboxCrate,
        UnboxMystery,
        Experience,
        Having
    }
}
