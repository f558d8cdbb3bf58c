using System;
using System.Collections.Generic;
using BrataRen.Framework.ConfigABTest;
using BrataRen.Framework.Notification;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.UserService;
using UnityEngine;
using UnityEngine.Analytics;

namespace BrataRen.CityMerge {
    public static class CityMergeServices {

        private static bool isInitialized = false;

        private static ConfigABTestProvider abProvider;

        private static IDataStore db;

        public static string sourceUserID;
        
        public static void Initialize () {
            // Guarded so repeated calls don't rebuild services or boot the locator twice.
            if (!isInitialized) {
                ContextInitializer.Initialize ();
                db = new MultiBackendDatabase (new PlayerPrefsDB (false));

                var userService = new UserProvider ();
                // The ID is read before the database is registered, then read again after boot, so
                // a change between the two reads can be reported.
                sourceUserID = userService.GetUserID();
                userService.RegisterProvider (db);

                var data = new Dictionary<Type, IProvider> {
                    { typeof (IDataStore), db },
                    { typeof (IUserService), userService},
                    { typeof (Data.DataProvider), GetDataProvider () },
                    { typeof (StoreProvider), GetStore () },
                    { typeof (PoolProvider), GetPoolProvider () },
                    { typeof (INotification), new NotificationProvider()},
                    { typeof (StackableService), new StackableService () },
                    { typeof (AnalyticsService), GetAnalyticsService () },
                    { typeof (IAdvertising), InitAdProvider () },
                    { typeof (IAdProvider), new AdService () }
                };
                ServiceLocator.Boot (data);
                // Wiring has to run after Boot, since each provider is fetched from the locator.
                SetupDependecies ();
                isInitialized = true;

                // So that the ABTest has access to our built in database
                ConfigABTestUtil.multiBackendDatabase = db;

                // Check again for User ID, it is most likely available at this point
                var currentUserID = userService.GetUserID();
                // The sync event is only sent when both IDs are non-empty and differ.
                if (!string.IsNullOrEmpty(sourceUserID) &&
                    !string.IsNullOrEmpty(currentUserID) &&
                    !sourceUserID.Equals(currentUserID))
                {
                    Analytics.CustomEvent("user_id_sync", new Dictionary<string, object>()
                    {
                        {"source", sourceUserID},
                        {"target", currentUserID}
                    });
                }
            }
        }

        static void SetupDependecies () {

            ServiceLocator.Instance.GetService<Data.DataProvider> ().RegisterProvider (ServiceLocator.Instance.GetService<IDataStore> ());
            ServiceLocator.Instance.GetService<StoreProvider> ().RegisterProvider (ServiceLocator.Instance.GetService<Data.DataProvider> ());
            ServiceLocator.Instance.GetService<StackableService> ().RegisterProvider (ServiceLocator.Instance.GetService<IDataStore> ());
        }

        public static IDataStore GetDB () {
            return ServiceLocator.Instance.GetService<IDataStore> ();
        }

        public static IAdvertising GetAds()
        {
            return ServiceLocator.Instance.GetService<IAdvertising>();
        }

        public static IAdProvider GetAdManager()
        {
            return ServiceLocator.Instance.GetService<IAdProvider>();
        }

        public static StackableService GetStackableService () {
            return ServiceLocator.Instance.GetService<StackableService> ();
        }

        // Create a Database backed by PlayerPrefs
        static IProvider GetDatabase () {
            return new MultiBackendDatabase (new PlayerPrefsDB (false));
        }

        // Creates our Provider for reading in our bundled json files and creating primitive objects for us
        static Data.DataProvider GetDataProvider () {
            return new Data.DataProvider ();
        }

        // Creates a provider that will be used by player to poll dynamically instantiated objects that are handled from within this asset
        static PoolProvider GetPoolProvider () {
            return Resources.Load<PoolProvider> ("PoolingSystem");
        }

        // Creates the analytics service
        static AnalyticsService GetAnalyticsService () {
            return new AnalyticsService (null);
        }

        // Creates our Service that handles all User Login related Analytics via third party provider
        static IUserService GetUserService () {
            return new UserProvider ();
        }

        // Creates our Ad Manager for handling view of ad unit and swapping between ad networks via Mediator 
        static IAdvertising InitAdProvider () {
            return new MoPubAdapter (MoPubAdConfig.IDs, "BANNER", true, new string[]{"INTERSTITIAL"}, null, MoPubAdConfig.TestMode, null, true);
        }

        // After attempting to poll server for A/B changes, end up here
        public static void OnABSuccess () {
            Debug.Log ("???????? ab success ");
            if (ConfigABTestUtil.IsABTesting) {
                foreach (var item in ConfigABTestUtil.ConfigData) {
                    Debug.Log ("Key:" + item.Key + "Value:" + item.Value);
                    // Every A/B config value is stored as a string, passing true as the third
                    // argument.
                    db.SetString (item.Key, item.Value.ToString(),true);
                }
                Debug.Log ("Key: " + ConfigABTestUtil.GetABTestKey () + "\t Value: " + ConfigABTestUtil.GetABTestVariantKey ());
                // The test and variant keys are only written when both are non-empty.
                if (!String.IsNullOrEmpty (ConfigABTestUtil.GetABTestKey ()) && !String.IsNullOrEmpty (ConfigABTestUtil.GetABTestVariantKey ())) {
                    db.SetString ("test_key", ConfigABTestUtil.GetABTestKey (),true);
                    db.SetString ("variant_key", ConfigABTestUtil.GetABTestVariantKey (),true);
                }
            }
        }

        // If fail response back to A/B server after multiple attempts, process
        public static void OnABFail (Exception i_ex) {
        }

        static bool IsFirstRun () {
            // True only when no database has been handed to the A/B util yet and it reports a
            // first run.
            return ConfigABTestUtil.multiBackendDatabase == null && ConfigABTestUtil.IsFirstRun;
        }

        // For In app purchase
        static StoreProvider GetStore () {
            return new AndroidStoreAdapter ();
        }
    }
}
