/*
 * Reports spending to Unity Analytics. Every method sends an econ_spend event whose parameters
 * tell the spends apart: a soft-currency purchase carries step buy and the active world's
 * currency, while gem spends for respins, mystery boxes and currency conversion carry a type
 * value. Amounts use the custom format #, which rounds to a whole number with no decimals, so 12.6
 * becomes 13 and zero becomes an empty string.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class EconomyTracker
    {
        private static AnalyticsService analytics;

        public static void Init()
        {
            analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
        }

        public static void SpendSoftCurrency(BuildingType type, string id, int level, float amount)
        {
            string name = "econ_spend";
            string currency = "coin";
            
            // The currency label follows World.ActiveWorld: coin for the first world,
            // winter_currency for the third, and bucks for any other. The initial value is always
            // overwritten.
            switch (World.ActiveWorld)
            {
                case WorldType.First:
                    currency = "coin";
                    break;
                
                case WorldType.Third:
                    currency = "winter_currency";
                    break;
                
                default:
                    currency = "bucks";
                    break;
            }
            
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"currency", currency},
                {"step", "buy"},
                {"item_fid", type.ToString()},
                {"item", id},
                {"item_level", level.ToString()},
                {"amount", amount.ToString("#")},
            });
        }

        /// <summary>
        /// Reports the gem cost of rerolling a building, naming the rerolled building and its
        /// level.
        /// </summary>
        public static void TrackGemSpendForRespin(BuildingType type, string rerolledBuildingId, int buildingLevel, float amount)
        {
            string name = "econ_spend";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", "respin"},
                {"currency", "gem"},
                {"item_fid", type.ToString()},
                {"item", rerolledBuildingId},
                {"item_level", buildingLevel.ToString()},
                {"amount", amount.ToString("#")}
            });
        }

        public static void TrackMysteryBoxPurchase(float amount)
        {
            string name = "econ_spend";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", "buy"},
                {"currency", "gem"},
                {"item", "mystery_box"},
                {"amount", amount.ToString("#")}
            });
        }
        
        public static void TrackPurchaseOfSoftCurrency(string itemId, double amount)
        {
            string name = "econ_spend";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", "convert"},
                {"currency", "gem"},
                {"item", itemId},
                {"amount", amount.ToString("#")},
            });
        }
    }
}
