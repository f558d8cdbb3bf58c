/*
 * Holds a verification error and turns error status strings read from JSON into
 * VerificationErrorType values. The converter is read-only: CanWrite is false, so Newtonsoft.Json
 * does not call WriteJson when serializing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    public sealed class VerificationError
    {
        public readonly VerificationErrorType type;
        public readonly string message;

        public VerificationError(VerificationErrorType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }

    class VerificationErrorConverter : JsonConverter
    {
        /// <summary>
        /// Keys are matched with the dictionary's default case-sensitive comparison, so
        /// "invalid_receipt" is not found. "ERROR" maps to Unknown, the same result as any unlisted
        /// code.
        /// </summary>
        static Dictionary<string, VerificationErrorType> errorMap = new Dictionary<string, VerificationErrorType>() {
            { "ERROR", VerificationErrorType.Unknown },
            { "SERVER_ERROR", VerificationErrorType.Server },
            { "SERVICE_ERROR", VerificationErrorType.Service },
            { "INVALID_RECEIPT", VerificationErrorType.InvalidReceipt },
            { "WRONG_BUNDLE_ID", VerificationErrorType.WrongBundleId },
            { "WRONG_PRODUCT_ID", VerificationErrorType.WrongProductId },
        };

        public override bool CanWrite {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(VerificationErrorType);
        }

        /// <summary>
        /// Non-string token values and unknown codes both fall back to Unknown. For example,
        /// "WRONG_PRODUCT_ID" gives WrongProductId, while null or "TIMEOUT" gives Unknown. None
        /// only seeds the out parameter and is never returned.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var status = reader.Value as string;
            var errorType = VerificationErrorType.None;
            if (status != null && VerificationErrorConverter.errorMap.TryGetValue(status, out errorType))
            {
                return errorType;
            }
            else
            {
                return VerificationErrorType.Unknown;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
