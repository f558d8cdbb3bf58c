/*
 * Sets up the config and A/B test flow. The constructor copies the settings and services into
 * ConfigABTestUtil's static fields and loads the saved config. It then builds the backend chosen
 * by requestType, whose constructor starts its requests at once. The backend's outcome reaches
 * Success or Fail, which forward to the caller's callbacks; AcceptTest and RejectTest let the
 * caller answer a test, but act only for the multiple-configuration backend.
 */
using System;
using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.ConfigABTest
{
    public class ConfigABTestProvider : IProvider
    {

        /// <summary>
        /// Kept so AcceptTest and RejectTest can reach the backend after its requests have started.
        /// </summary>
        Backend _backend;
        Action _success;
        Action<Exception> _fail;

        const string ERROR_MESSAGE = "{0} is null or empty.";

        public ConfigABTestProvider(ConfigABTestConfig config, IUserService userProvider, IDataStore multiBackendDatabase, Action success, Action<Exception> fail, Action<float> progress = null)
        {
            ConfigABTestUtil.userProvider = userProvider;
            ConfigABTestUtil.multiBackendDatabase = multiBackendDatabase;
            ConfigABTestUtil.configEP = config.configEP;
            ConfigABTestUtil.abtestEP = config.abtestEP;
            ConfigABTestUtil.appVersion = config.appVersion;
            ConfigABTestUtil.appId = config.appId;
            ConfigABTestUtil.platformId = config.platformId;
            // Must follow the assignments above, since loading reads the saved config through
            // multiBackendDatabase.
            ConfigABTestUtil.Initialize();

            _success = success;
            _fail = fail;

            // A requestType not listed leaves _backend null, so no request starts and neither
            // callback is called.
            switch (config.requestType)
            {
                case RequestType.CONFIG_ONLY:
                    _backend = new ConfigBackend(Success, Fail, progress);
                    break;
                case RequestType.ABTEST_ONLY:
                    _backend = new ABTestBackend(Success, Fail, progress);
                    break;
                case RequestType.CONFIG_ABTEST:
                    _backend = new ConfigABTestBackend(Success, Fail, progress);
                    break;
                case RequestType.ABTEST_MULTIPLECONFIG:
                    _backend = new ABTestMultipleConfigurationBackend(Success, Fail, progress);
                    break;
            }


        }

        public void AcceptTest()
        {
            try
            {
                if (_backend != null)
                {
                    // Exact type match, so a subclass of ABTestMultipleConfigurationBackend would
                    // be skipped.
                    if (_backend.GetType() ==
                       typeof(ABTestMultipleConfigurationBackend))
                    {
                        ((ABTestMultipleConfigurationBackend)_backend).NotifyStatus(true);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        public void RejectTest()
        {
            try
            {
                if (_backend != null)
                {
                    if (_backend.GetType() ==
                       typeof(ABTestMultipleConfigurationBackend))
                    {
                        ((ABTestMultipleConfigurationBackend)_backend).NotifyStatus(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region MODULE BEHAVIOUR


        public void Awake()
        {

        }

        public void Start()
        {

        }

        public void Destroy()
        {

        }

        #endregion

        #region REQUEST CALLBACKS

        void Success()
        {
            Debug.Log("internal");

            // Passes GetABTestKey and GetABTestVariantKey as methods, not their current values, to
            // the analytics service found through the service locator.
            ServiceLocator.Instance.GetService<AnalyticsService>()
                .AddConfigFromContext("test_key", ConfigABTestUtil.GetABTestKey);

            ServiceLocator.Instance.GetService<AnalyticsService>()
                .AddConfigFromContext("variant_key", ConfigABTestUtil.GetABTestVariantKey);

            // Either caller callback may be null and is then skipped.
            if (_success != null)
            {
                _success();
            }
        }

        void Fail(Exception exception)
        {
            Debug.Log("internal: " + exception.Message);
            if (_fail != null)
            {
                _fail(exception);
            }
        }
        #endregion

        /// <summary>
        /// Checks the endpoints the chosen requestType needs, then app version, app id and platform
        /// id for every type, and throws at the first empty one. ABTEST_MULTIPLECONFIG needs
        /// neither endpoint. For example, an empty appId with the rest set yields "App Id is null
        /// or empty."
        /// </summary>
        void ValidatePackageConfig(ConfigABTestConfig config)
        {
            if (config.requestType == RequestType.CONFIG_ONLY ||
              config.requestType == RequestType.CONFIG_ABTEST)
            {
                if (string.IsNullOrEmpty(config.configEP))
                {
                    throw new Exception(string.Format(ERROR_MESSAGE, "Configuration end point"));
                }
            }

            if (config.requestType == RequestType.ABTEST_ONLY ||
              config.requestType == RequestType.CONFIG_ABTEST)
            {
                if (string.IsNullOrEmpty(config.abtestEP))
                {
                    throw new Exception(string.Format(ERROR_MESSAGE, "A/B Test end point"));
                }
            }

            if (string.IsNullOrEmpty(config.appVersion))
            {
                throw new Exception(string.Format(ERROR_MESSAGE, "App version"));
            }

            if (string.IsNullOrEmpty(config.appId))
            {
                throw new Exception(string.Format(ERROR_MESSAGE, "App Id"));
            }

            if (string.IsNullOrEmpty(config.platformId))
            {
                throw new Exception(string.Format(ERROR_MESSAGE, "Platform Id"));
            }
        }
    }
}
