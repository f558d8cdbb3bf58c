// The game's Entity members for AnimatorComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.AnimatorComponent animator { get { return (BrataRen.CityMerge.Components.AnimatorComponent)GetComponent(GameComponentIds.Animator); } }

        public bool hasAnimator { get { return HasComponent(GameComponentIds.Animator); } }

        public Entity AddAnimator(UnityEngine.Animator newAnimator) {
            var component = new BrataRen.CityMerge.Components.AnimatorComponent();
            component.animator = newAnimator;
            return AddComponent(GameComponentIds.Animator, component);
        }

        public Entity RemoveAnimator() {
            return RemoveComponent(GameComponentIds.Animator);
        }
    }
}
