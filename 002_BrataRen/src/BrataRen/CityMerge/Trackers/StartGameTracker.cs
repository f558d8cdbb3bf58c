/*
 * Reports a game start. If the data store carries a pending "sendEndgame" flag, the end-game event
 * is sent first and the flag is cleared. Then a "start" event goes out with the start type and
 * four earnings figures under greenland and sunset keys. Finally the shared start type on
 * EndGameTracker is reset to 0.
 */
using BrataRen.CityMerge.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge.Trackers
{
    public static class StartGameTracker
    {
        /* 
         New isim
         Interstitial Endgame Game Start
         Video Endgame Game Start
         */
        private static string[] typesStartGame = { "newg", "interstitial", "rewarded" };
        private static AnalyticsService analytics;

        public static void Init()
        {
        }

        public static void Track(long coinsEarned, int boxesEarned, long coinsEarnedSunset, int boxesEarnedSunset)
        {
            IDataStore database = ServiceLocator.Instance.GetService<IDataStore>();
            bool sendEndgame = database.GetBool("sendEndgame", false);
            if (sendEndgame)
            {
                EndGameTracker.SendEvent();
                database.SetBool("sendEndgame", false, false);
            }

            Init();
            // The type is looked up in typesStartGame using EndGameTracker.typeInt, which must be
            // 0, 1 or 2. Long and int values formatted with "0.####" print as plain integers, so
            // 1500 gives "1500".
            Analytics.CustomEvent("start", new Dictionary<string, object>
            {
                { "type", typesStartGame[EndGameTracker.typeInt] },
                { "offline_coin_greenland", coinsEarned.ToString("0.####") },
                { "offline_box_greenland", boxesEarned.ToString("0.####") },
                { "offline_coin_sunset", coinsEarnedSunset.ToString("0.####") },
                { "offline_box_sunset", boxesEarnedSunset.ToString("0.####") },
            });
            EndGameTracker.typeInt = 0;
        }
    }
}
