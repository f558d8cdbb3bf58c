// The game's Entity members for GridComponent, written by hand in the form that Entitas' code generator gives them.
namespace Entitas {

    public partial class Entity {

        public BrataRen.CityMerge.Components.GridComponent grid { get { return (BrataRen.CityMerge.Components.GridComponent)GetComponent(GameComponentIds.Grid); } }

        public bool hasGrid { get { return HasComponent(GameComponentIds.Grid); } }

        public Entity AddGrid(BrataRen.CityMerge.CityIntVector2 newDimensions, BrataRen.CityMerge.CityIntVector2 newGridPosition) {
            var component = new BrataRen.CityMerge.Components.GridComponent();
            component.dimensions = newDimensions;
            component.gridPosition = newGridPosition;
            return AddComponent(GameComponentIds.Grid, component);
        }
    }
}
