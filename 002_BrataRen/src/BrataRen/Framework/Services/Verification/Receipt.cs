/*
 * Data holder for one purchase receipt used by the verifiers, with a settable string property for
 * each field.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    public class Receipt : IReceipt
    {
        /// <summary>
        /// The signature defaults to an empty string, which the App Store verifier also passes
        /// explicitly; the Google Play verifier fills it in.
        /// </summary>
        public Receipt(string appId, string bundleId, string appVersion, string userId, string productId, string receipt, string signature = "")
        {
            this.appId = appId;
            this.userId = userId;
            this.receipt = receipt;
            this.bundleId = bundleId;
            this.productId = productId;
            this.appVersion = appVersion;
            this.signature = signature;
        }

        public string appId { get; set; }
        public string bundleId { get; set; }
        public string appVersion { get; set; }
        public string userId { get; set; }
        public string productId { get; set; }
        public string receipt { get; set; }
        public string signature { get; set; }
    }
}
