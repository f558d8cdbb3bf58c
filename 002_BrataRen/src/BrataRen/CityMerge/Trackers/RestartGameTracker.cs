/*
 * Sends one custom Unity Analytics event named "restart" with a single fixed parameter. Init
 * fetches the analytics service and data provider from the service locator, but SendEvent calls
 * the static Unity Analytics API directly and does not read them.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.Trackers
{
    public static class RestartGameTracker
    {
        private static AnalyticsService analytics;
        private static DataProvider _dataProvider;

        public static void Init()
        {
            analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        public static void SendEvent()
        {
            string eventName = "restart";

            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "restart", "restart" }
            });
        }
    }
}
