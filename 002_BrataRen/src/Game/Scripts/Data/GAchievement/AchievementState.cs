namespace Game.Scripts.Data.GAchievement
{
    /// <summary>
    /// An achievement takes progress while InProgress, waits for the player in Claim, and ends in
    /// Done.
    /// </summary>
    public enum AchievementState
    {
        InProgress = 0,
        Claim = 1,
        Done = 2
    }
}
