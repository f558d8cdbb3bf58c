namespace BrataRen.CityMerge.Trackers
{
    /// <summary>
    /// Steps of the winter event funnel, sent in lower case.
    /// </summary>
    public enum EventFunnelStepType
    {
        PreEvent,
        Click,
        Success,
        Offline
    }
}
