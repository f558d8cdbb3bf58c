using System;
using RSG;

namespace BrataRen.Framework.ConfigABTest
{

    public class ConfigABTestBackend : Backend
    {
        public ConfigABTestBackend (Action success, Action<Exception> fail, Action<float> progress = null) : base (progress)
        {
            // FIRST RUN
            if (ConfigABTestUtil.IsFirstRun)
            {
                // The variant is merged after the server config, so test values win over config
                // values for keys both contain.
                Request (ConfigABTestUtil.ConfigEP)
                    .Then (s => ConfigABTestUtil.HandleGameConfig (s))
                    .Then (s => Request (ConfigABTestUtil.GetABTestRegisterEP (), ConfigABTestUtil.GetRegisterPostData ()))
                    .Then (s => ConfigABTestUtil.HandleABTestRegister (s))
                    .Then (s => Request (ConfigABTestUtil.GetABTestNotifyEP (), ConfigABTestUtil.GetNotifyPostData ()))
                    .Then (s => ConfigABTestUtil.HandleABTestNotify (s))
                    .Then (a => success ())
                    .Catch (fail);
            }
            // IS A/B TESTING
            else if (ConfigABTestUtil.IsABTesting)
            {
                // Status is checked first, and if it throws the config is not fetched. The stored
                // variant is merged again after the config, so test values still win, as on the
                // first run.
                Request (ConfigABTestUtil.GetStatusPostUrl ())
                    .Then (s => ConfigABTestUtil.HandleABTestStatus (s))
                    .Then (s => Request (ConfigABTestUtil.ConfigEP))
                    .Then (s => ConfigABTestUtil.HandleGameConfig (s))
                    .Then (s => ConfigABTestUtil.HandleABTestRegister (ConfigABTestUtil.multiBackendDatabase.GetString (ConfigABTestUtil.ABTEST_REGISTER_KEY, "{}")))
                    .Then (a => success ())
                    .Catch (fail);
            }
            // CONFIGURATION ONLY
            else
            {
                Request (ConfigABTestUtil.ConfigEP)
                    .Then (s => ConfigABTestUtil.HandleGameConfig (s))
                    .Then (a => success ())
                    .Catch (fail);
            }
        }
    }
}
