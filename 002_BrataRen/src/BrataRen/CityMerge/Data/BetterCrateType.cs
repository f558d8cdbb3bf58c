namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// The crate tier the player has bought. The value is the building level a tier's crates hold
    /// at least; TYPE_0 is the plain crate, also named Normal. The save stores the number.
    /// </summary>
    public enum BetterCrateType
    {
        TYPE_0 = 0,
        Normal = 0,
        TierTwo = 1,
        TierThree = 2,
        TierFour = 3,
        TierFive = 4,
        TierSix = 5,
        TierSeven = 6,
        TierEight = 7
    }
}
