/*
 * Holds shared state for analytics payloads. Init stores the world array and looks up the data
 * provider and data store, and the getters turn player, world and device figures into strings.
 * Per-minute currency rates and capacity are pushed in through the setters and stay at -1 until
 * set. Init must run before any member that touches the data store, data provider or worlds, since
 * those static fields are null until then.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.FPS;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using System;

namespace BrataRen.CityMerge.Trackers
{
    public static class TrackerPayload
    {
        private static DataProvider dataProvider;
        private static IDataStore database;
        private static BrataRen.Framework.Services.Analytics.AnalyticsService analytics;
        private static double currencyPerMinute = -1;
        private static double currencyPerMinuteSunset = -1;
        private static double currencyPerMinuteWinter = -1;
        private static float capacity = -1;

        /// <summary>
        /// Indexed by casting a WorldType to int, so the array given to Init needs an entry at each
        /// index used below.
        /// </summary>
        private static World[] _worlds;

        public static void Init(World[] worlds)
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            database = ServiceLocator.Instance.GetService<IDataStore>();
            _worlds = worlds;
        }

        private static string GetTotalBuildingGreenland()
        {
            return _worlds[(int)WorldType.First].GameController.GetTotalBuilding();
        }

        private static string GetTotalBuildingSunsetland()
        {
            return _worlds[(int)WorldType.Second].GameController.GetTotalBuilding();
        }

        private static string GetTotalBuildingWinterland()
        {
            return _worlds[(int)WorldType.Third].GameController.GetTotalBuilding();
        }

        /// <summary>
        /// The flag is written to the data store and persisted at once, so it outlives the session.
        /// IsRevenueCheater then reports "True" instead of the default "False".
        /// </summary>
        public static void MarkAsRevenueCheater()
        {
            database.SetBool("revenue_cheater", true, false);
            database.PersistData();
        }

        public static string IsRevenueCheater()
        {
            return database.GetBool("revenue_cheater", false).ToString();
        }

        /// <summary>
        /// Maps the active world to its analytics name. Any WorldType other than the three checked
        /// yields an empty string.
        /// </summary>
        public static string GetWorldType()
        {
            string worldType = string.Empty;

            if (World.ActiveWorld == WorldType.First)
            {
                worldType = "greenland";
            }
            else if (World.ActiveWorld == WorldType.Second)
            {
                worldType = "sunsetland";
            }
            else if (World.ActiveWorld == WorldType.Third)
            {
                worldType = "winterland";
            }

            return worldType;
        }

        private static string GetHC()
        {
            return dataProvider.GetPlayerHardCurrency().ToString("0.####");
        }

        private static string GetFPS()
        {
            return FramePerSecond.fps.ToString();
        }

        private static string GetTestKey()
        {
            return database.GetString("test_key", null);
        }

        private static string GetVariantKey()
        {
            return database.GetString("variant_key", null);
        }

        private static string GetCoins()
        {
            return dataProvider.GetPlayerSoftCurrency(WorldType.First).ToString("0.####");
        }

        private static string GetBucks()
        {
            return dataProvider.GetPlayerSoftCurrency(WorldType.Second).ToString("0.####");
        }

        /// <summary>
        /// Reports the stored level plus one, so a stored 0 is sent as "1".
        /// </summary>
        private static string GetPlayerLevel()
        {
            return (dataProvider.GetPlayerLevel(WorldType.First) + 1).ToString();
        }

        private static string GetPlayerExperience()
        {
            // Experience for the first world comes from the PlayerData loaded under
            // "Data/defaultPlayerData", not from the data store.
            return dataProvider.GetSingleData<PlayerData>("Data/defaultPlayerData", null).GetExperience(WorldType.First).ToString();
        }

        private static string GetGoldPerMinute()
        {
            // Before SetCurrencyPerMinute is called, this formats the -1 default and gives "-1".
            return currencyPerMinute.ToString("0.####");
        }

        private static string GetGoldPerMinuteSunset()
        {
            return currencyPerMinuteSunset.ToString("0.####");
        }

        private static string GetGoldPerMinuteWinter()
        {
            return currencyPerMinuteWinter.ToString("0.####");
        }

        private static string GetCapacity()
        {
            return capacity.ToString();
        }

        public static void SetCurrencyPerMinute(double value)
        {
            currencyPerMinute = value;
        }

        public static void SetCurrencyPerMinuteSunset(double value)
        {
            currencyPerMinuteSunset = value;
        }

        public static void SetCurrencyPerMinuteWinter(double value)
        {
            currencyPerMinuteWinter = value;
        }

        public static void SetCapacity(float value)
        {
            capacity = value;
        }

        public static string GetTimeStamp()
        {
            // Ticks are 100-nanosecond intervals counted from DateTime's fixed epoch in UTC, so
            // later calls give larger numbers while the clock moves forward.
            return DateTime.UtcNow.Ticks.ToString();
        }

        /// <summary>
        /// Reads, increments and writes back the counter, then persists it. On a fresh store
        /// GetPlayerGameIndex returns "1" after the first call and "2" after the second.
        /// </summary>
        public static void IncreaseGameIndex()
        {
            int index = database.GetInt("game_index", 0);
            index = index + 1;
            database.SetInt("game_index", index, false);
            database.PersistData();
        }

        private static string GetPlayerGameIndex()
        {
            return database.GetInt("game_index", 0).ToString();
        }
    }
}
