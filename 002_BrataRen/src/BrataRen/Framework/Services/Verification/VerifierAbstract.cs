/*
 * Subclasses supply the endpoint and how a dictionary becomes a receipt object; the base class
 * serializes that object, makes the one POST and turns the HTTP outcome or the server's JSON
 * answer into a status and an optional error passed to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    public enum VerificationStatus
    {
        Ok,
        Error
    }

    public enum VerificationErrorType
    {
        None,
        Unknown,
        Server,
        Service,
        InvalidReceipt,
        WrongBundleId,
        WrongProductId
    }

    /// <summary>
    /// The purchase data a verifier sends; its property names are the JSON field names.
    /// </summary>
    public interface IReceipt
    {
        string appId { get; set; }
        string bundleId { get; set; }
        string appVersion { get; set; }
        string userId { get; set; }
        string productId { get; set; }
        string receipt { get; set; }
        string signature { get; set; }
    }

    /// <summary>
    /// Posts a store's receipt as JSON to the verification server and reports its answer. A
    /// request that fails reports a Server error.
    /// </summary>
    public abstract class VerifierAbstract
    {
        private IHttpAdapter httpAdapter;

        protected VerifierAbstract(IHttpAdapter httpAdapter)
        {
            this.httpAdapter = httpAdapter;
        }

        /// <summary>
        /// Wraps the coroutine controller in the Unity HTTP adapter, so a subclass needs only a
        /// coroutine controller.
        /// </summary>
        protected VerifierAbstract(ICoroutineController coroutineController) : this(new HttpAdapterUnityImpl(coroutineController))
        {
        }

        public abstract string GetApiUrl();

        public abstract IReceipt createReceiptFromDictionary(Dictionary<string, string> dict);

        public void Verify(Dictionary<string, string> receiptDict, Action<VerificationStatus, VerificationError> callback)
        {
            // The JSON comes from the subclass's receipt object, not from the dictionary directly.
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(createReceiptFromDictionary(receiptDict)));
            httpAdapter.Post(GetApiUrl(), payload, (response, error) =>
            {
                if (error != HttpError.None)
                {
                    // The failed request's response text becomes the error message.
                    callback(VerificationStatus.Error, new VerificationError(VerificationErrorType.Server, response));
                    return;
                }
                VerificationResponse result = JsonConvert.DeserializeObject<VerificationResponse>(response);
                // An Ok answer passes a null error, so a callback must check the status before
                // reading the error; any other status carries the type and message the server sent
                // back.
                callback(result.status, result.status == VerificationStatus.Ok ? null : new VerificationError(result.type, result.message));
            });
        }

        /// <summary>
        /// An empty string for a missing key.
        /// </summary>
        protected string GetReceiptValue(Dictionary<string, string> dict, string key)
        {
            string value;
            return dict.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
