/*
 * Sends offers analytics events describing the starter pack state and the seconds left until its
 * end time. Both values are read on each call from the player data that the data provider returns
 * for Data/defaultPlayerData.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Game.Scripts.Controllers;

namespace BrataRen.CityMerge.Trackers
{
    public static class OffersGameTracker
    {
        private static AnalyticsService analytics;
        private static DataProvider _dataProvider;

        public static void Init()
        {
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        public static void SendEvent(string type)
        {
            // Refreshes the data provider on every send, so Init need not be called beforehand.
            Init();
            string name = "offers";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", type},
                {"state", GetOfferType()},
                {"cooldown", GetCooldownTime()}
            });
        }


        static string GetOfferType ()
        {
            var defaultData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");
            string offerType = "none";
            
            // State No maps to first_offer and LastChance to final_offer; every other state
            // reports none.
            if (defaultData.StarterPackData.State == StarterPackState.No)
            {
                offerType = "first_offer";
            }
            
            if (defaultData.StarterPackData.State == StarterPackState.LastChance)
            {
                offerType = "final_offer";
            }

            return offerType;
        }

        static string GetCooldownTime()
        {
            var defaultData = _dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData");

            // EndTime is read as DateTime ticks and compared with the local clock, so an end one
            // hour ahead gives about 3600 and an end in the past gives a negative number.
            return new System.DateTime(defaultData.StarterPackData.EndTime)
                .Subtract(System.DateTime.Now).TotalSeconds.ToString();
        }
    }
}
