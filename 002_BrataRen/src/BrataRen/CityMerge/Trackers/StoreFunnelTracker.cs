/*
 * Sends "store_funnel" analytics events. Callers set the public static item and screen fields and
 * then call Track with a step name. The same screen value is reported on every later event until a
 * caller changes it.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.Trackers
{
    public static class StoreFunnelTracker
    {
        private static DataProvider dataProvider;
        private static double currencyPerMinute = -1;
        private static double capacity = -1;
        public static string item = null;
        public static string screen = null;

        public static void Init()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        public static void Track(string type)
        {
            string itemName = string.Empty;
            // A "storeOpen" step reports an empty item, compared ordinally and case-sensitively.
            // Any other step sends the current item, which may still be null.
            if (!string.Equals(type, "storeOpen"))
            {
                itemName = item;
            }

            Analytics.CustomEvent("store_funnel", new Dictionary<string, object>
            {
                { "type", type },
                { "item", itemName },
                { "screen", screen },
            });
        }
    }
}
