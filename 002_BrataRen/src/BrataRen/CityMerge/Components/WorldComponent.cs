/*
 * Stores one WorldType value on an entity.
 */
using Entitas;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.Components
{     
    [Game]
    public class WorldComponent : IComponent
    {
        public WorldType WorldType;
    }
}
