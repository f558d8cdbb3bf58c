/*
 * Stores a mystery box's prefab path and crate id as strings.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class MysteryBoxComponent : IComponent
    {
        public string prefabPath;
        public string crateId;
    }
}
