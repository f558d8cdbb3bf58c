/*
 * Store verifier for Google Play that builds receipts including the signature field and uses the
 * verification URL from the server settings.
 */
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Verification
{
    public class GooglePlayVerifier : VerifierAbstract
    {
        public GooglePlayVerifier(IHttpAdapter httpAdapter) : base(httpAdapter)
        {
        }

        public GooglePlayVerifier(ICoroutineController coroutineController) : base(coroutineController)
        {
        }

        /// <summary>
        /// Returns the same URL setting as the App Store verifier.
        /// </summary>
        public override string GetApiUrl()
        {
            return StandIn.Servers.ServerSettings.VerificationUrl;
        }

        /// <summary>
        /// Passes the dictionary entries appId, bundleId, appVersion, userId, productId, receipt
        /// and signature to the Receipt constructor, in that order.
        /// </summary>
        public override IReceipt createReceiptFromDictionary(Dictionary<string, string> dict)
        {
            return new Receipt(GetReceiptValue(dict, "appId"), 
                GetReceiptValue(dict, "bundleId"), 
                    GetReceiptValue(dict, "appVersion"), 
                        GetReceiptValue(dict, "userId"), 
                            GetReceiptValue(dict, "productId"), 
                                GetReceiptValue(dict, "receipt"), 
                                    GetReceiptValue(dict, "signature"));
        }
    }
}
