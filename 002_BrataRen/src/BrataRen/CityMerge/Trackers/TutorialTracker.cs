/*
 * Sends one Unity Analytics custom event per tutorial report, carrying the given type and the step
 * number converted to a string. Init does nothing.
 */
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.Trackers
{
    public static class TutorialTracker
    {
        public static void Init()
        {
        }

        public static void TrackTutorial(string type, int step)
        {
            Analytics.CustomEvent("eventName", new Dictionary<string, object>
            {
                { "type", type },
                { "step", step.ToString() },
            });
        }
    }
}
