// The game's Entity members for BuildingComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        /// <summary>
        /// Gives Entity typed access to the building component under the GameComponentIds.Building
        /// index. The getter casts what GetComponent returns, the has-check asks HasComponent, and
        /// the add and remove calls go through AddComponent and RemoveComponent, whose returned
        /// Entity allows calls to be chained.
        /// </summary>
        public BrataRen.CityMerge.Components.BuildingComponent building { get { return (BrataRen.CityMerge.Components.BuildingComponent)GetComponent(GameComponentIds.Building); } }

        public bool hasBuilding { get { return HasComponent(GameComponentIds.Building); } }

        public Entity AddBuilding(BrataRen.CityMerge.BuildingType newBuildingType, string newId, int newLevel, string newPrefabPath) {
            // Each add builds a new component and fills its four fields in parameter order.
            var component = new BrataRen.CityMerge.Components.BuildingComponent();
            component.buildingType = newBuildingType;
            component.id = newId;
            component.level = newLevel;
            component.prefabPath = newPrefabPath;
            return AddComponent(GameComponentIds.Building, component);
        }

        public Entity RemoveBuilding() {
            return RemoveComponent(GameComponentIds.Building);
        }
    }
}
