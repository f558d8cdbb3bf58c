/*
 * Store verifier that builds a receipt from string fields and reports the verification URL from
 * the server settings.
 */
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Verification
{
    public class AppStoreVerifier : VerifierAbstract
    {
        public AppStoreVerifier(IHttpAdapter httpAdapter) : base(httpAdapter)
        {
        }

        public AppStoreVerifier(ICoroutineController coroutineController) : base(coroutineController)
        {
        }

        public override string GetApiUrl()
        {
            return StandIn.Servers.ServerSettings.VerificationUrl;
        }

        /// <summary>
        /// Reads six receipt fields by key from the dictionary and always passes an empty
        /// signature. The Google Play verifier instead also reads a "signature" entry.
        /// </summary>
        public override IReceipt createReceiptFromDictionary(Dictionary<string, string> dict)
        {
            return new Receipt(GetReceiptValue(dict, "appId"),
                GetReceiptValue(dict, "bundleId"),
                    GetReceiptValue(dict, "appVersion"),
                        GetReceiptValue(dict, "userId"),
                            GetReceiptValue(dict, "productId"),
                                GetReceiptValue(dict, "receipt"),
                                    string.Empty);
        }
    }
}
