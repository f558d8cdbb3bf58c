/*
 * Holds a grid entity's size and grid cell position as integer vectors.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{     
    [Game]
    public class GridComponent : IComponent
    {
        public CityIntVector2 dimensions;
        public CityIntVector2 gridPosition;
    }
}
