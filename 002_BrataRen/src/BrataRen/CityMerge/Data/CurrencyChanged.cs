using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// Raised with the world's new balance after its currency changed.
    /// </summary>
    public delegate void CurrencyChanged(WorldType worldType, double currency);
}
