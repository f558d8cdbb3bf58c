namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// An analytics provider handed to the classes that track with it.
    /// </summary>
    public interface IAnalytics
    {
    }
}
