namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// How many shop buildings a rewarded video unlocks: Lowest, Mid and Highest are 0, 1 and 2,
    /// and CoolDown unlocks none.
    /// </summary>
    public enum PlayerRewardedVideoState
    {
        Lowest = 0,
        Mid = 1,
        Highest = 2,
        CoolDown = 3
    }
}
