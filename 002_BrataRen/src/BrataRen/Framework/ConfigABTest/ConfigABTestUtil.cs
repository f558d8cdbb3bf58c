/*
 * Holds the shared state of the config and A/B test flow in static fields, which the provider sets
 * before any backend runs: the services, endpoints, app identity and the merged config map. The
 * merged config persists under one store key and the raw registration reply under another. Whether
 * each key exists drives IsFirstRun and IsABTesting, which the backends read to pick their request
 * chain. The Handle methods process replies in chain order, merging server config and then variant
 * data into one map, so later merges overwrite earlier values for the same key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.UserService;

namespace BrataRen.Framework.ConfigABTest
{

    static class ConfigABTestUtil
    {
        public static IUserService userProvider;
        /// <summary>
        /// Every member that reads or writes saved state dereferences this, so it must be set
        /// before Initialize or any backend runs.
        /// </summary>
        public static IDataStore multiBackendDatabase;

        public static string configEP = string.Empty;
        public static string abtestEP = string.Empty;
        public static string appVersion = string.Empty;
        public static string appId = string.Empty;
        public static string platformId = string.Empty;

        /// <summary>
        /// Paths appended to abtestEP with no separator added.
        /// </summary>
        const string ABTEST_REGISTER_EP = "/ab/register";
        const string ABTEST_NOTIFY_EP = "/ab/notifyStatus";
        const string ABTEST_TEST_EP = "/ab/test/";
        /// <summary>
        /// The full register reply JSON is stored under this key; its presence means a test is
        /// running.
        /// </summary>
        public const string ABTEST_REGISTER_KEY = "abtest_register";

        const string SAVED_CONFIG_KEY = "saved_config";
        const string SDK_VERSION = "1.1.0";

        /// <summary>
        /// In-memory merged config. Initialize replaces it with the saved copy, and each member
        /// that changes it writes the whole map back to the store.
        /// </summary>
        static Dictionary<string, object> configDataMap = new Dictionary<string, object>();

        public static string abTestKey = string.Empty;
        static string abTestVariantKey = string.Empty;

        /// <summary>
        /// True until config is first saved by HandleGameConfig, HandleABTestRegister or the
        /// ConfigData setter.
        /// </summary>
        public static bool IsFirstRun
        {
            get { return !multiBackendDatabase.HasKey(SAVED_CONFIG_KEY); }
        }

        public static bool IsABTesting
        {
            get { return multiBackendDatabase.HasKey(ABTEST_REGISTER_KEY); }
        }

        //
        // SAVED CONFIGURATION DATA
        //
        public static string ConfigEP
        {
            // Plain concatenation: a configEP ending in "/config/" with appVersion "1.2" gives
            // ".../config/1.2".
            get { return configEP + appVersion; }
        }

        public static Dictionary<string, object> ConfigData
        {
            get { return configDataMap; }
            set
            {
                configDataMap = value;
                multiBackendDatabase.SetString(SAVED_CONFIG_KEY, JsonConvert.SerializeObject(configDataMap), true);
            }
        }
        public static void DiscardABTest()
        {
            multiBackendDatabase.Remove(ABTEST_REGISTER_KEY);
        }
        public static string GetABTestRegisterEP()
        {
            return abtestEP + ABTEST_REGISTER_EP;
        }

        public static string GetABTestNotifyEP()
        {
            return abtestEP + ABTEST_NOTIFY_EP;
        }

        public static string GetABTestKey()
        {
            // Cached after the first non-empty read. With nothing stored, "{}" parses to an object
            // whose test_key is null, so null is returned and the read repeats on the next call.
            if (string.IsNullOrEmpty(abTestKey))
            {
                string jsonString = multiBackendDatabase.GetString(ABTEST_REGISTER_KEY, "{}");
                RegisterSuccessResponse registerSuccessResponse = JsonConvert.DeserializeObject<RegisterSuccessResponse>(jsonString);
                abTestKey = registerSuccessResponse.test_key;
            }
            return abTestKey;
        }

        public static string GetABTestVariantKey()
        {
            if (string.IsNullOrEmpty(abTestVariantKey))
            {
                string jsonString = multiBackendDatabase.GetString(ABTEST_REGISTER_KEY, "{}");
                RegisterSuccessResponse registerSuccessResponse = JsonConvert.DeserializeObject<RegisterSuccessResponse>(jsonString);
                abTestVariantKey = registerSuccessResponse.variants.key;
            }
            return abTestVariantKey;
        }

        /// <summary>
        /// Loads the saved map if one exists, otherwise starts empty.
        /// </summary>
        public static void Initialize()
        {
            if (multiBackendDatabase.HasKey(SAVED_CONFIG_KEY))
            {
                Debug.Log("Loading saved configuration");
                string jsonString = multiBackendDatabase.GetString(SAVED_CONFIG_KEY, "{}");
                configDataMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);
            }
            else
            {
                Debug.Log("FIRST RUN | There is no saved configuration, loading the default one");
                configDataMap = new Dictionary<string, object>();
            }
        }

        // A/B TEST POST DATAS
        public static byte[] GetRegisterPostData()
        {
            string user_id = userProvider.GetUserID();
            // The register body is a UTF-8 JSON object of five strings: user id, app id, SDK
            // version, app version and platform id.
            string jsonString = JsonConvert.SerializeObject(
              new Dictionary<string, string> {
                { "user_id", user_id },
                { "app_id", appId },
                { "sdk_v", SDK_VERSION },
                { "app_v", appVersion },
                { "platform_id", platformId }
              });

            return Encoding.UTF8.GetBytes(jsonString);
        }

        public static byte[] GetNotifyPostData(bool isAccepted = true)
        {
            string user_id = userProvider.GetUserID();
            string abTestJson = multiBackendDatabase.GetString(ABTEST_REGISTER_KEY, string.Empty);

            RegisterSuccessResponse registerSuccessResponse = JsonConvert.DeserializeObject<RegisterSuccessResponse>(abTestJson);

            Dictionary<string, object> map = new Dictionary<string, object>();
            map.Add("user_id", user_id);
            map.Add("test_key", registerSuccessResponse.test_key);
            map.Add("variant_key", registerSuccessResponse.variants.key);
            // Status is "S" when accepted and "R" when rejected; the test and variant keys come
            // from the stored registration.
            if (isAccepted)
            {
                map.Add("status", "S");
            }
            else
            {
                map.Add("status", "R");
            }
            Debug.Log(registerSuccessResponse.test_key + " " + registerSuccessResponse.variants.key);

            string jsonString = JsonConvert.SerializeObject(map);
            return Encoding.UTF8.GetBytes(jsonString);
        }

        public static string GetStatusPostUrl()
        {
            string abTestJson = multiBackendDatabase.GetString(ABTEST_REGISTER_KEY, string.Empty);

            RegisterSuccessResponse registerSuccessResponse = JsonConvert.DeserializeObject<RegisterSuccessResponse>(abTestJson);

            // For example, test_key "t1" gives abtestEP followed by "/ab/test/t1".
            return abtestEP + ABTEST_TEST_EP + registerSuccessResponse.test_key;
        }

        /// <summary>
        /// Merges the reply into the current map: reply values overwrite, and keys missing from the
        /// reply stay. Saved {a:1,b:2} with reply {b:3,c:4} gives {a:1,b:3,c:4}, which is then
        /// persisted.
        /// </summary>
        public static void HandleGameConfig(string jsonString)
        {

            Dictionary<string, object> newConfigMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);
            foreach (KeyValuePair<string, object> entry in newConfigMap)
            {
                if (configDataMap.ContainsKey(entry.Key))
                {
                    configDataMap[entry.Key] = entry.Value;
                }
                else
                {
                    configDataMap.Add(entry.Key, entry.Value);
                }
            }

            multiBackendDatabase.SetString(SAVED_CONFIG_KEY, JsonConvert.SerializeObject(configDataMap), true);
        }

        public static void HandleABTestRegister(string jsonString)
        {
            try
            {
                // The raw reply is stored before parsing, so it is kept even if the parsing below
                // throws.
                multiBackendDatabase.SetString(ABTEST_REGISTER_KEY, jsonString, true);
                RegisterSuccessResponse registerSuccessResponse = JsonConvert.DeserializeObject<RegisterSuccessResponse>(jsonString);
                // The variant's data is turned back into text and parsed as a flat key/value map,
                // then merged so variant values override config values.
                Dictionary<string, object> configData = JsonConvert.DeserializeObject<Dictionary<string, object>>(registerSuccessResponse.variants.data.ToString());
                foreach (KeyValuePair<string, object> entry in configData)
                {
                    if (configDataMap.ContainsKey(entry.Key))
                    {
                        configDataMap[entry.Key] = entry.Value;
                    }
                    else
                    {
                        configDataMap.Add(entry.Key, entry.Value);
                    }
                }

                multiBackendDatabase.SetString(SAVED_CONFIG_KEY, JsonConvert.SerializeObject(configDataMap), true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void HandleABTestNotify(string jsonString)
        {
            Debug.Log(jsonString);
            Debug.Log("ABTest backend is notified");
        }

        public static void HandleABTestStatus(string jsonString)
        {
            Debug.Log(jsonString);
            // A substring check anywhere in the reply. Otherwise the throw rejects the promise
            // chain, so the backend calls fail instead of success.
            if (jsonString.Contains("ACTIVE"))
            {
                return;
            }

            throw new Exception("A/B test is not active, exiting");
        }

    }
}
