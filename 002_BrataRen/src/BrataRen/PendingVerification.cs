/*
 * Holds a purchase that is waiting for verification. Receipt fields are copied from a receipt
 * dictionary and purchase fields from an event data map, alongside a default price and a try
 * counter. The parameterless constructor leaves every field at its default.
 */
using System.Collections.Generic;

namespace BrataRen
{
    public class PendingVerification
    {
        public PendingVerification()
        {
        }

        /// <summary>
        /// Each listed key must be present in its dictionary, e.g. "transactionID" in eventDataMap.
        /// A missing key makes the indexer throw KeyNotFoundException, and no object is built.
        /// </summary>
        public PendingVerification(Dictionary<string, string> receiptDict, Dictionary<string, string> eventDataMap,
            int defaultPrice, int numberOfTries)
        {
            receiptKeyAppid = receiptDict["appId"];
            receiptKeyBundleId = receiptDict["bundleId"];
            receiptKeyAppversion = receiptDict["appVersion"];
            receiptKeyUserId = receiptDict["userId"];
            receiptKeyProductId = receiptDict["productId"];
            receiptKeyReceipt = receiptDict["receipt"];
            receiptKeySignature = receiptDict["signature"];

            sku = eventDataMap["sku"];
            localAmount = eventDataMap["local_amount"];
            currency = eventDataMap["currency"];
            receipt = eventDataMap["receipt"];
            transactionId = eventDataMap["transactionID"];
            signature = eventDataMap["signature"];

            this.defaultPrice = defaultPrice;
            this.numberOfTries = numberOfTries;
        }


        public string receiptKeyAppid;

        public string receiptKeyBundleId;

        public string receiptKeyAppversion;

        public string receiptKeyUserId;

        public string receiptKeyProductId;

        public string receiptKeyReceipt;

        public string receiptKeySignature;

        public string sku;

        public string localAmount;

        public string currency;

        public string receipt;

        public string transactionId;

        public string signature;

        public int defaultPrice;

        public int numberOfTries;
    }
}
