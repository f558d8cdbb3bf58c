using System.Collections.Generic;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// One mystery box: the chance that a dropped crate is this box, the price of a respin, and
    /// the buildings it can hold, the last one being its best.
    /// </summary>
    public class MysteryBoxData
    {
        public string id;
        public float spawnChance;
        public int respinCost;
        public List<string> buildingIds;
    }

    public class MysteryBoxDataRoot
    {
        public List<MysteryBoxData> mysteryBoxData;
    }
}
