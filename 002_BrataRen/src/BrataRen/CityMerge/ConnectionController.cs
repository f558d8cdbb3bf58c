using System;
using System.Collections;
using UnityEngine;

namespace BrataRen.CityMerge
{
    /// <summary>
    /// Checks that an address answers before a step that needs the network, such as entering the
    /// winter land.
    /// </summary>
    public class ConnectionController
    {
        private const float CONNECTION_TIMEOUT = 5F;

        private static ConnectionController _instance;

        public static ConnectionController Instance
        {
            get { return _instance ?? (_instance = new ConnectionController()); }
        }

        /// <summary>
        /// A coroutine: onConnected runs when the address answers, onFailed when there is no
        /// network, an error, or no answer within the timeout.
        /// </summary>
        public IEnumerator Connect(string url, Action onConnected, Action onFailed)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onFailed();
                yield break;
            }

            float timer = 0;
            WWW www = new WWW(url);
            while (!www.isDone)
            {
                timer += Time.unscaledDeltaTime;
                if (timer > CONNECTION_TIMEOUT)
                {
                    www.Dispose();
                    onFailed();
                    yield break;
                }
                yield return null;
            }

            if (string.IsNullOrEmpty(www.error))
            {
                onConnected();
            }
            else
            {
                onFailed();
            }
        }
    }
}
