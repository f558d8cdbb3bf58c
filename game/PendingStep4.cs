// FrozenHouseComponent.cs imports BrataRen.CityMerge.Controllers, whose classes come into the build
// with the game's controllers; until then the namespace is declared here.
namespace BrataRen.CityMerge.Controllers { }
