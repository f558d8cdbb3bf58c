// Stand-in for the Unity engine: WWW (a real HTTP request through HttpClient, yielded in coroutines
// as a CustomYieldInstruction) and the network reachability. A frame takes no real time here, so
// while a request is in flight each frame waits for it up to the frame's length of real time:
// game time and the request's time stay in step.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<string[]> request;
        private int waitedFrame = -1;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData) { request = Send(url, postData); }

        public bool isDone
        {
            get
            {
                if (!request.IsCompleted && waitedFrame != Time.frameCount)
                {
                    waitedFrame = Time.frameCount;
                    request.Wait(TimeSpan.FromSeconds(Time.deltaTime));
                }
                return request.IsCompleted;
            }
        }

        public float progress { get { return isDone ? 1f : 0f; } }

        public string text { get { return isDone ? request.Result[0] : null; } }

        /// <summary>Null on success; the failure, or the HTTP status for an answer other than 2xx.</summary>
        public string error { get { return isDone ? request.Result[1] : null; } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { cancel.Cancel(); }

        private async Task<string[]> Send(string url, byte[] postData)
        {
            try
            {
                using (HttpResponseMessage response = postData == null
                    ? await client.GetAsync(url, cancel.Token)
                    : await client.PostAsync(url, new ByteArrayContent(postData), cancel.Token))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    return new[] { body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase };
                }
            }
            catch (Exception e)
            {
                return new[] { string.Empty, e.Message };
            }
        }
    }
}
