// The game's Entity members for SoftCurrencyGenerator, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.SoftCurrencyGenerator softCurrencyGenerator { get { return (BrataRen.CityMerge.Components.SoftCurrencyGenerator)GetComponent(GameComponentIds.SoftCurrencyGenerator); } }

        public bool hasSoftCurrencyGenerator { get { return HasComponent(GameComponentIds.SoftCurrencyGenerator); } }

        // The amount comes first, then the period and the next payout time, as the callers pass them.
        public Entity AddSoftCurrencyGenerator(double newSoftCurrencyGen, float newSoftCurrencyGenPeriod, float newNextSoftCurrGenTime) {
            var component = new BrataRen.CityMerge.Components.SoftCurrencyGenerator();
            component.softCurrencyGen = newSoftCurrencyGen;
            component.softCurrencyGenPeriod = newSoftCurrencyGenPeriod;
            component.nextSoftCurrGenTime = newNextSoftCurrGenTime;
            return AddComponent(GameComponentIds.SoftCurrencyGenerator, component);
        }

        public Entity RemoveSoftCurrencyGenerator() {
            return RemoveComponent(GameComponentIds.SoftCurrencyGenerator);
        }
    }
}
