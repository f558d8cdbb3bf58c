/*
 * Building income settings; offline payouts count whole elapsed softCurrencyGenPeriod spans.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class SoftCurrencyGenerator : IComponent
    {
        public float softCurrencyGenPeriod;
        public double softCurrencyGen;
        public float nextSoftCurrGenTime;
    }
}
