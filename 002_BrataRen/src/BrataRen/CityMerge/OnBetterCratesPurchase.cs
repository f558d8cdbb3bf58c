using BrataRen.CityMerge.Data;

namespace BrataRen.CityMerge
{
    // Raised by both shop panels (the currency shop and the starter pack) when a better crate tier is bought.
    public delegate void OnBetterCratesPurchase(BetterCrateType newState);
}
