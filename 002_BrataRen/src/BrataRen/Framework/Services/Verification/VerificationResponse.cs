/*
 * Describes a verification server reply. Its status and error type fields are read from JSON
 * strings by read-only converters attached to each field.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    public sealed class VerificationResponse
    {
        [JsonConverter(typeof(VerificationStatusConverter))]
        public VerificationStatus status;

        [JsonConverter(typeof(VerificationErrorConverter))]
        public VerificationErrorType type;

        public string message;

        public VerificationResponse(VerificationStatus status, VerificationErrorType type, string message)
        {
            this.message = message;
            this.status = status;
            this.type = type;
        }
    }

    class VerificationStatusConverter : JsonConverter
    {

        const string STATUS_OK = "OK";
        const string STATUS_ERROR = "ERROR";

        /// <summary>
        /// Because CanWrite is false, Newtonsoft.Json writes this field with its default handling
        /// instead of calling WriteJson.
        /// </summary>
        public override bool CanWrite {
            get { return false; }
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(VerificationStatus);
        }

        /// <summary>
        /// Only the exact string "OK" yields Ok. Any other value, including "ok", "ERROR", a null
        /// or a non-string token, yields Error.
        /// </summary>
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var status = reader.Value as string;
            if (status == STATUS_OK)
            {
                return VerificationStatus.Ok;
            }
            else
            {
                return VerificationStatus.Error;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }
    }
}
