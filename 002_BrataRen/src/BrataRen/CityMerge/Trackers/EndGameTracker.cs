/*
 * Collects session counters and sends them as one endgame analytics event. IncreaseCounter counts
 * taps in the first and second worlds, and UpdateGameDuration adds each call's Time.deltaTime to
 * the duration. SendEvent reports these together with the player level and highest active building
 * level for all three worlds, then resets the counters.
 */
using BrataRen.CityMerge.Trackers;
using UnityEngine;
using UnityEngine.Analytics;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.CityMerge.Data;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BrataRen.CityMerge.Trackers
{
    public static class EndGameTracker
    {
        private static DataProvider _dataProvider;

        public static void Init()
        {
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }


        static int counterGreenland = 0;
        static int counterSunsetland = 0;
        static float timeCounter = 0f;
        /// <summary>
        /// Selects the ending reason from typesEndGame by index: 0 leave, 1 interstitial, 2
        /// rewarded. Any other value throws IndexOutOfRangeException when SendEvent runs.
        /// </summary>
        public static int typeInt = 0;

        static string[] typesEndGame = new string[] {"leave", "interstitial", "rewarded"};

        public static void SendEvent()
        {
            // Fetches the data provider on every send, so callers need not call Init first.
            Init();
            string name = "endgame";

            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                {"type", typesEndGame[typeInt]},
                {"duration", timeCounter.ToString()},
                {"tap_count_greenland", counterGreenland.ToString()},
                {"tap_count_sunsetland", counterSunsetland.ToString()},
                {"xp_level_frist", (_dataProvider.GetRealPlayerLevel(WorldType.First).ToString())},
                {"xp_level_second", (_dataProvider.GetRealPlayerLevel(WorldType.Second).ToString())},
                {"xp_level_third", (_dataProvider.GetRealPlayerLevel(WorldType.Third).ToString())},
                {"max_building_greenland", _dataProvider.GetActiveMaxBuildingLevel(WorldType.First).ToString()},
                {"max_building_sunsetland", _dataProvider.GetActiveMaxBuildingLevel(WorldType.Second).ToString()},
                {"max_building_winterland", _dataProvider.GetActiveMaxBuildingLevel(WorldType.Third).ToString()}
            });
            // Counters reset only after a send, so each event covers the span since the previous
            // one.
            counterGreenland = 0;
            counterSunsetland = 0;
            timeCounter = 0f;
        }

        public static void IncreaseCounter()
        {
            // Taps in the third world, or any other, are not counted.
            if (World.ActiveWorld == WorldType.First)
            {
                counterGreenland++;
            }
            else if (World.ActiveWorld == WorldType.Second)
            {
                counterSunsetland++;
            }
        }

        public static void UpdateGameDuration()
        {
            timeCounter += Time.deltaTime;
        }
    }
}
