// The game's Entity members for ViewComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.ViewComponent view { get { return (BrataRen.CityMerge.Components.ViewComponent)GetComponent(GameComponentIds.View); } }

        public bool hasView { get { return HasComponent(GameComponentIds.View); } }

        public Entity AddView(UnityEngine.GameObject newView, int newEntityId) {
            var component = new BrataRen.CityMerge.Components.ViewComponent();
            component.view = newView;
            component.entityId = newEntityId;
            return AddComponent(GameComponentIds.View, component);
        }

        public Entity RemoveView() {
            return RemoveComponent(GameComponentIds.View);
        }
    }
}
