// The game's Entity members for PartyHouseComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.PartyHouseComponent partyHouse { get { return (BrataRen.CityMerge.Components.PartyHouseComponent)GetComponent(GameComponentIds.PartyHouse); } }

        public bool hasPartyHouse { get { return HasComponent(GameComponentIds.PartyHouse); } }

        public Entity AddPartyHouse(bool newHavingFun) {
            var component = new BrataRen.CityMerge.Components.PartyHouseComponent();
            component.HavingFun = newHavingFun;
            return AddComponent(GameComponentIds.PartyHouse, component);
        }

        public Entity RemovePartyHouse() {
            return RemoveComponent(GameComponentIds.PartyHouse);
        }
    }
}
