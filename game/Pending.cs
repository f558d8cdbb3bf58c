// Loader.cs imports BrataRen.CityMerge.Data, whose classes (PlayerData, DataProvider) come into the
// build with the game's data layer; until then the namespace is declared here.
namespace BrataRen.CityMerge.Data { }
