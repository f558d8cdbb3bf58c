/*
 * Runs HTTP GET and POST requests as coroutines through the injected coroutine controller, using
 * Unity's WWW class; a payload makes the request a POST. When the request finishes, the callback
 * gets the response text with HttpError.None, or the error string with HttpError.Client.
 */
using BrataRen.Framework.CoroutineController;
using System.Collections;
using UnityEngine;


namespace BrataRen.Framework.Http
{
    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        public const float DEFAULT_REQUEST_TIMEOUT = 5.0f;
        private float timeoutValue;
        private ICoroutineController coroutineController;

        public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds = DEFAULT_REQUEST_TIMEOUT)
        {
            this.coroutineController = i_coroutineController;
            this.timeoutValue = i_timeoutSeconds;
        }

        public void Get(string url, HttpResponseHandler callback)
        {
            coroutineController.Start(Request(url, null, callback));
        }

        public void Post(string url, byte[] payload, HttpResponseHandler callback)
        {
            coroutineController.Start(Request(url, payload, callback));
        }

        private IEnumerator Request(string url, byte[] payload, HttpResponseHandler callback)
        {
            var www = payload != null ? new WWW(url, payload) : new WWW(url);
            // Yielding the WWW object suspends the coroutine until the download finishes.
            yield return www;

            if (!www.isDone || www.error != null)
            {
                callback(www.error, HttpError.Client);
                // The WWW object is disposed on both paths, only after the callback has returned.
                www.Dispose();
                yield break;
            }
            callback(www.text, HttpError.None);
            www.Dispose();
        }
    }
}
