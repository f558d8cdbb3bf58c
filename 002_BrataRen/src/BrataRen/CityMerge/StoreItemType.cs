/*
 * Kinds of items the store sells: Booster, Pack and RemoveAds.
 */
namespace BrataRen.CityMerge
{
    public enum StoreItemType
    {
        Booster,
        Pack,
        RemoveAds
    }
}
