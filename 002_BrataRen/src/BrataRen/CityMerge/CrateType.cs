namespace BrataRen.CityMerge
{
    /// <summary>
    /// A MysteryBox crate opens through the mystery box panel; a Normal one opens on the board.
    /// </summary>
    public enum CrateType
    {
        Normal,
        MysteryBox
    }
}
