using System.Collections.Generic;

namespace Game.Scripts.Data
{
    /// <summary>
    /// One winter chest, indexed by WinterChestState: the winter currency earned in total that
    /// unlocks it, the width of its part of the progress bar, and the seconds of income its bonus
    /// pays in the first world (coins) and the others (bucks).
    /// </summary>
    public class WinterPrizeData
    {
        public double Limit;
        public double Range;
        public int CoinPrizeSec;
        public int BucksPrizeSec;
    }

    public class WinterPrizeDataList
    {
        public List<WinterPrizeData> WinterPrizeData;
    }
}
