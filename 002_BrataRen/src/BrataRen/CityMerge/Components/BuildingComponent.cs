/*
 * Entitas game component holding a building's type, id, level and prefab path. Its type serializes
 * to JSON as the enum name.
 */
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using Entitas;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class BuildingComponent : IComponent
    {
		[JsonConverter(typeof(StringEnumConverter))]
        public BuildingType buildingType;

        public string id;   

		public int level;

		public string prefabPath;
    }
}
