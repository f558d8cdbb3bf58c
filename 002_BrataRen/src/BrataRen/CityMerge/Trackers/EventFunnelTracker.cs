/*
 * Sends event_funnel analytics steps for the winterland event, using the step enum's member name
 * in lowercase. Init does nothing, so no setup is needed.
 */
using BrataRen.Framework.Services.Analytics;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class EventFunnelTracker
    {
        private static AnalyticsService analytics;
        
        public static void Init()
        {
        }
        
        public static void SendEvent(EventFunnelStepType step)
        {
            string name = "event_funnel";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                { "event_name", "winterland" },
                { "step", step.ToString().ToLower() },
            });
        }
    }
}
