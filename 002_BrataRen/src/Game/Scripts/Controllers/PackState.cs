namespace Game.Scripts.Controllers
{
    /// <summary>
    /// The packs on offer, by index: the city pack, the mayor offer and the starter pack.
    /// </summary>
    public enum PackState
    {
        City = 0,
        Mayor = 1,
        Starter = 2
    }
}
