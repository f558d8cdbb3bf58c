namespace BrataRen.CityMerge
{
    /// <summary>
    /// Building families. Data files name them; the save stores the number, and the shop loops over
    /// the values 0 to 5.
    /// </summary>
    public enum BuildingType
    {
        Residential = 0,
        Commercial = 1,
        Park = 2,
        Service = 3,
        Monument = 4,
        Special = 5
    }
}
