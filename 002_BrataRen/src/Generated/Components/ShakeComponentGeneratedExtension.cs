// The game's Entity members for ShakeComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public bool hasShake { get { return HasComponent(GameComponentIds.Shake); } }

        public Entity AddShake(float newShakeWaitTime, float newNextShakeTime) {
            var component = new BrataRen.CityMerge.Components.ShakeComponent();
            component.shakeWaitTime = newShakeWaitTime;
            component.nextShakeTime = newNextShakeTime;
            return AddComponent(GameComponentIds.Shake, component);
        }

        public Entity RemoveShake() {
            return RemoveComponent(GameComponentIds.Shake);
        }
    }
}
