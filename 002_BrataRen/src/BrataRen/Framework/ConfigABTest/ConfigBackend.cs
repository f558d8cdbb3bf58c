/*
 * On construction, fetches the game config, merges the reply into the saved config, then calls
 * success; any failure in the chain goes to fail.
 */
using System;
using RSG;

namespace BrataRen.Framework.ConfigABTest
{

    public class ConfigBackend : Backend
    {
        public ConfigBackend (Action success, Action<Exception> fail, Action<float> progress = null) : base (progress)
        {
            Request (ConfigABTestUtil.ConfigEP)
                .Then (s => ConfigABTestUtil.HandleGameConfig (s))
                .Then (a => success ())
                .Catch (fail);
        }
    }
}
