// The game's Entity members for CrateComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        /// <summary>
        /// Lets code read, test, add and remove an entity's crate component through the
        /// GameComponentIds.Crate index. The getter casts the stored component to CrateComponent,
        /// and the add and remove methods return the entity, so calls can be chained.
        /// </summary>
        public BrataRen.CityMerge.Components.CrateComponent crate { get { return (BrataRen.CityMerge.Components.CrateComponent)GetComponent(GameComponentIds.Crate); } }

        public bool hasCrate { get { return HasComponent(GameComponentIds.Crate); } }

        public Entity AddCrate(string newCrateId, string newCratePrefabPath, BrataRen.CityMerge.BuildingVO newBuildingData, bool newWasPurchased) {
            // Each add builds a new component and fills the crate ID, prefab path, building data
            // and purchase flag in parameter order.
            var component = new BrataRen.CityMerge.Components.CrateComponent();
            component.crateId = newCrateId;
            component.cratePrefabPath = newCratePrefabPath;
            component.buildingData = newBuildingData;
            component.wasPurchased = newWasPurchased;
            return AddComponent(GameComponentIds.Crate, component);
        }

        public Entity RemoveCrate() {
            return RemoveComponent(GameComponentIds.Crate);
        }
    }
}
