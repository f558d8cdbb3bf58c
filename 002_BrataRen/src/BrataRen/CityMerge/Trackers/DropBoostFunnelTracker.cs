/*
 * Sends dropboost_funnel analytics events for one fixed item on the in-game screen; only the
 * funnel type varies per call.
 */
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class DropBoostFunnelTracker
    {
        private static double currencyPerMinute = -1;
        private static double capacity = -1;

        private static DataProvider dataProvider;
        private static AnalyticsService analytics;

        /// <summary>
        /// Caches the data provider and analytics service from the service locator.
        /// </summary>
        public static void Init()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
        }
        
        /// <summary>
        /// Reads no static state, so it works whether or not Init has run.
        /// </summary>
        public static void Track(string type)
        {
            string name = "dropboost_funnel";
            
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", type},
                {"item", "mergegems_permanent_crate_2x"},
                {"screen", "in_game"}
            });
        }
    }
}
