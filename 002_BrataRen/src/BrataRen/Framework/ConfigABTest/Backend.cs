/*
 * Runs each HTTP request as a Unity coroutine wrapped in a promise. Request or Ping resets the
 * shared timer and starts Connect, which polls a WWW each frame and reports progress. Connect then
 * resolves with the body, or rejects when there is no network, on timeout, or on a reported error.
 */
using BrataRen.Framework.SceneAttach;
using RSG;
using System;
using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.ConfigABTest
{

    public class Backend
    {
        /// <summary>
        /// Seconds spent waiting, shared by all requests on this instance and reset by each Request
        /// or Ping.
        /// </summary>
        private float _timer;
        private Action<float> _progress;
        /// <summary>
        /// Measured with unscaled time, so slowing time through timeScale doesn't stretch it.
        /// </summary>
        private const float CONNECTION_TIMEOUT = 5F;

        public Backend (Action<float> progress = null)
        {
            _progress = progress;
        }

        protected IPromise<string> Request (string url, byte[] postData = null)
        {
            _timer = 0;
            return new Promise<string> ((resolve, reject) =>
            {
                SceneAttachment.AttachCoroutine (Connect (url, resolve, reject, postData));
            });
        }

        protected IPromise<string> Ping ()
        {
            _timer = 0;
            return new Promise<string> ((resolve, reject) =>
            {
                SceneAttachment.AttachCoroutine (Connect (ConfigABTestUtil.abtestEP, resolve, reject));
            });
        }

        IEnumerator Connect (string url, Action<string> resolve, Action<Exception> reject, byte[] postData = null)
        {
            // With no network the promise rejects at once and no request is made.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                reject (new Exception ("No Connection."));
            }
            else
            {
                WWW www = (postData != null) ? new WWW (url, postData) : new WWW (url);

                while (!www.isDone)
                {
                    // At 60 frames per second each wait adds about 0.017, so roughly 300 frames
                    // pass before the timeout rejects.
                    _timer += Time.unscaledDeltaTime;
                    if (_timer > CONNECTION_TIMEOUT)
                    {
                        www.Dispose ();
                        reject (new Exception ("Connection time out."));
                        yield break;
                    }
                    else
                    {
                        if (_progress != null)
                        {
                            _progress (www.progress);
                        }
                        yield return null;
                    }
                }
                yield return www;

                // An empty error means success; progress is set to 1 only after resolve has run.
                if (string.IsNullOrEmpty (www.error))
                {
                    resolve (www.text);
                    if (_progress != null)
                    {
                        _progress (1F);
                    }
                }
                else
                {
                    reject (new Exception (www.error));
                }
                www.Dispose ();
            }
        }
    }
}
