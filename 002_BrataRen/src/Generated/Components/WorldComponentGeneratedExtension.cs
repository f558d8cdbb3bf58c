// The game's Entity members for WorldComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.WorldComponent world { get { return (BrataRen.CityMerge.Components.WorldComponent)GetComponent(GameComponentIds.World); } }

        public bool hasWorld { get { return HasComponent(GameComponentIds.World); } }

        public Entity AddWorld(BrataRen.CityMerge.WorldArea.WorldType newWorldType) {
            var component = new BrataRen.CityMerge.Components.WorldComponent();
            component.WorldType = newWorldType;
            return AddComponent(GameComponentIds.World, component);
        }
    }
}
