/*
 * HavingFun switches a building to the party offline-earning formula.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class PartyHouseComponent : IComponent
    {
        public bool HavingFun;
    }
}
