// The game's Entity members for ExperienceComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public bool hasExperience { get { return HasComponent(GameComponentIds.Experience); } }

        public Entity AddExperience(int newExpGain) {
            var component = new BrataRen.CityMerge.Components.ExperienceComponent();
            component.expGain = newExpGain;
            return AddComponent(GameComponentIds.Experience, component);
        }

        public Entity RemoveExperience() {
            return RemoveComponent(GameComponentIds.Experience);
        }
    }
}
