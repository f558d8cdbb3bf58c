// The game's component indices in the game pool, one a component.
public static class GameComponentIds {

    /// <summary>
    /// Each constant is the slot of its component in the pool's per-entity component array, so the
    /// values run from 0 without gaps. The Entity members such as view and AddView pass these to
    /// GetComponent and AddComponent.
    /// </summary>
    public const int Animator = 0;  // BrataRen.CityMerge.Components.AnimatorComponent
    public const int Building = 1;  // BrataRen.CityMerge.Components.BuildingComponent
    public const int Crate = 2;  // BrataRen.CityMerge.Components.CrateComponent
    public const int Experience = 3;  // BrataRen.CityMerge.Components.ExperienceComponent
    public const int FrozenHouse = 4;  // BrataRen.CityMerge.Components.FrozenHouseComponent
    public const int Grid = 5;  // BrataRen.CityMerge.Components.GridComponent
    public const int MysteryBox = 6;  // BrataRen.CityMerge.Components.MysteryBoxComponent
    public const int PartyHouse = 7;  // BrataRen.CityMerge.Components.PartyHouseComponent
    public const int Shake = 8;  // BrataRen.CityMerge.Components.ShakeComponent
    public const int SoftCurrencyGenerator = 9;  // BrataRen.CityMerge.Components.SoftCurrencyGenerator
    public const int View = 10;  // BrataRen.CityMerge.Components.ViewComponent
    public const int World = 11;  // BrataRen.CityMerge.Components.WorldComponent

    /// <summary>
    /// Sizes the pool in Pools.SetAllPools, so it must equal the count of indices above: 12 for 0
    /// to 11.
    /// </summary>
    public const int TotalComponents = 12;

    /// <summary>
    /// Names are in index order, so componentNames[10] is "View".
    /// </summary>
    public static readonly string[] componentNames = {
        "Animator",
        "Building",
        "Crate",
        "Experience",
        "FrozenHouse",
        "Grid",
        "MysteryBox",
        "PartyHouse",
        "Shake",
        "SoftCurrencyGenerator",
        "View",
        "World"
    };
}
