/*
 * Registers the player on first run, or checks the stored test's status when one is stored, then
 * calls success. Unlike ABTestBackend, it does not tell the server the variant was applied;
 * NotifyStatus does that once the caller accepts or rejects the test.
 */
using RSG;
using System;
using UnityEngine;

namespace BrataRen.Framework.ConfigABTest
{
    public class ABTestMultipleConfigurationBackend : Backend
    {
        public ABTestMultipleConfigurationBackend (Action success, Action<Exception> fail, Action<float> progress = null) : base (progress)
        {
            if (ConfigABTestUtil.IsFirstRun)
            {
                Request (ConfigABTestUtil.GetABTestRegisterEP (), ConfigABTestUtil.GetRegisterPostData ())
                    .Then (s => ConfigABTestUtil.HandleABTestRegister (s))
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

        public void NotifyStatus(bool isAccepted = true)
        {
            if(!isAccepted)
            {
                // Rejecting drops the stored registration, so IsABTesting reads false on later
                // runs.
                ConfigABTestUtil.DiscardABTest();
            }

            Request(ConfigABTestUtil.GetABTestNotifyEP(), ConfigABTestUtil.GetNotifyPostData(isAccepted))
                .Then(s => ConfigABTestUtil.HandleABTestNotify(s))
                .Catch(_failSilently);
        }

        /// <summary>
        /// Any error from the notify request is ignored.
        /// </summary>
        void _failSilently(Exception ex) { }
    }
}
