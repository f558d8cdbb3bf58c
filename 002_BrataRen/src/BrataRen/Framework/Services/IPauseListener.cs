namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Something that is told when the app goes to the background (true) or comes back (false).
    /// </summary>
    public interface IPauseListener
    {
        void OnApplicationPause(bool isPaused);
    }
}
