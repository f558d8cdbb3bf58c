namespace BrataRen.CityMerge.WorldArea
{
    /// <summary>
    /// The lands, in the order of the worlds' indices: First is Greenland, Second Sunsetland, Third Winterland.
    /// </summary>
    public enum WorldType
    {
        First = 0,
        Second = 1,
        Third = 2
    }
}
