// The game's Entity members for MysteryBoxComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.MysteryBoxComponent mysteryBox { get { return (BrataRen.CityMerge.Components.MysteryBoxComponent)GetComponent(GameComponentIds.MysteryBox); } }

        public bool hasMysteryBox { get { return HasComponent(GameComponentIds.MysteryBox); } }

        public Entity AddMysteryBox(string newPrefabPath, string newCrateId) {
            var component = new BrataRen.CityMerge.Components.MysteryBoxComponent();
            component.prefabPath = newPrefabPath;
            component.crateId = newCrateId;
            return AddComponent(GameComponentIds.MysteryBox, component);
        }

        public Entity RemoveMysteryBox() {
            return RemoveComponent(GameComponentIds.MysteryBox);
        }
    }
}
