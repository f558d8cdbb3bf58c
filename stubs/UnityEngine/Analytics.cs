// Stand-in for the Unity engine: UnityEngine.Analytics. CustomEvent records each event (its name
// and values) in Analytics.Events, where the program can show it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }
    }
}
