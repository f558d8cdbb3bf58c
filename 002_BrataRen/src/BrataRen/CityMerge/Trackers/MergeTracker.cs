/*
 * Sends a merge analytics event with the merged building's type, id and level.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class MergeTracker
    {
        private static AnalyticsService analytics;

        public static void Init()
        {
            analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
        }
        
        public static void Track(BuildingType type, string id, int level)
        {
            string name = "merge";
            // Calling id.ToString() on a null id throws NullReferenceException, so callers must
            // pass an id.
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"item_fid", type.ToString()},
                {"item", id.ToString()},
                {"item_level", level.ToString()}
            });
        }
    }
}
