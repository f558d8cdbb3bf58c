using RSG;
using System;
using UnityEngine;

namespace BrataRen.Framework.ConfigABTest
{
    public class ABTestBackend : Backend
    {
        /// <summary>
        /// Requests start in the constructor. On first run the player is registered, and then the
        /// server is told the variant was applied. Otherwise, while a test is stored, only its
        /// status is checked; with none stored, success is called at once.
        /// </summary>
        public ABTestBackend (Action success, Action<Exception> fail, Action<float> progress = null) : base (progress)
        {
            if (ConfigABTestUtil.IsFirstRun)
            {
                Request (ConfigABTestUtil.GetABTestRegisterEP (), ConfigABTestUtil.GetRegisterPostData ())
                    .Then (s => ConfigABTestUtil.HandleABTestRegister (s))
                    .Then (s => Request (ConfigABTestUtil.GetABTestNotifyEP (), ConfigABTestUtil.GetNotifyPostData ()))
                    .Then (s => ConfigABTestUtil.HandleABTestNotify (s))
                    .Then (a => success ())
                    .Catch (fail);
            }
            else if (ConfigABTestUtil.IsABTesting)
            {
                Request (ConfigABTestUtil.GetStatusPostUrl ())
                    .Then (s => ConfigABTestUtil.HandleABTestStatus (s))
                    .Then (a => success ())
                    .Catch (fail);
            }
            // NO A/B TEST: nothing to ask, so the caller goes on.
            else
            {
                success ();
            }
        }
    }
}
