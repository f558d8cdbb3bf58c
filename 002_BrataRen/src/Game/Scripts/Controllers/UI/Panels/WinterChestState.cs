namespace Game.Scripts.Controllers.UI.Panels
{
    /// <summary>
    /// Bronze, Silver and Gold index the three winter chests; None, one below Bronze, is no chest.
    /// </summary>
    public enum WinterChestState
    {
        None = -1,
        Bronze = 0,
        Silver = 1,
        Gold = 2
    }
}
