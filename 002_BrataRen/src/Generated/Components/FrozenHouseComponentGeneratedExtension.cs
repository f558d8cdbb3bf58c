// The game's Entity members for FrozenHouseComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.FrozenHouseComponent frozenHouse { get { return (BrataRen.CityMerge.Components.FrozenHouseComponent)GetComponent(GameComponentIds.FrozenHouse); } }

        public bool hasFrozenHouse { get { return HasComponent(GameComponentIds.FrozenHouse); } }

        // Callers pass the cool-down and begin times only; a fresh house has all three unset.
        public Entity AddFrozenHouse(long newCoolDownTime, long newBeginTime, long newEndTime = 0) {
            var component = new BrataRen.CityMerge.Components.FrozenHouseComponent();
            component.CoolDownTime = newCoolDownTime;
            component.BeginTime = newBeginTime;
            component.EndTime = newEndTime;
            return AddComponent(GameComponentIds.FrozenHouse, component);
        }

        public Entity RemoveFrozenHouse() {
            return RemoveComponent(GameComponentIds.FrozenHouse);
        }
    }
}
