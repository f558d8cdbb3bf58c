namespace BrataRen.Framework.UI
{
    /// <summary>
    /// Called once a panel has been closed by its close button.
    /// </summary>
    public delegate void CloseEventHandler();
}
