/*
 * Entitas game component for a crate: id, prefab path, contained building data and purchase flag.
 */
using BrataRen.CityMerge.Data;
using Entitas;

namespace BrataRen.CityMerge.Components
{
	[Game]
	public class CrateComponent : IComponent
	{				
        public string crateId;
        public string cratePrefabPath;
        public BuildingVO buildingData;
        public bool wasPurchased;
	}
}
