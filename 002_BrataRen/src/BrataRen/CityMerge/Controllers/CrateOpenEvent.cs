namespace BrataRen.CityMerge.Controllers
{
    /// <summary>
    /// Raised once a crate has become a building and the board is saved.
    /// </summary>
    public delegate void CrateOpenEvent(Entitas.Entity building);
}
