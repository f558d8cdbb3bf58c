/*
 * Sends event_reward analytics for the winterland event, with the chest tier and step names
 * lowercased, such as silver for WinterChestState.Silver.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using Game.Scripts.Controllers.UI.Panels;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class EventRewardTracker
    {
        private static AnalyticsService analytics;
        
        public static void Init()
        {
            analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
        }

        public static void SendEvent(EventRewardStepType step, WinterChestState priceTier)
        {
            // Only the Bronze, Silver and Gold tiers are reported; any other chest state returns
            // without sending.
            switch (priceTier)
            {
                case WinterChestState.Bronze:
                case WinterChestState.Silver:
                case WinterChestState.Gold:
                    break;
                default:
                    return;
            }

            // Fetches the service lazily when Init has not run.
            if (analytics == null)
            {
                analytics = ServiceLocator.Instance.GetService<AnalyticsService>();
            }

            string name = "event_reward";
            
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                { "event_name", "winterland" },
                { "price_tier", priceTier.ToString().ToLower() },
                { "step", step.ToString().ToLower() },
            });
        }
    }
}
