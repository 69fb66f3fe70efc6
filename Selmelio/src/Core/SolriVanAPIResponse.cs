/*
 * Models the API's JSON envelope: a status string, an error text under "message" and, in the
 * generic form, a typed "data" payload. A response is valid only when status is exactly "OK", and
 * the generic form also requires non-null data. IsSuccessful and Deserialize parse a JSON string
 * and report any failure through errorMessage instead of throwing. When parsing fails, the raw
 * JSON is included in that message.
 */
using Newtonsoft.Json;
using System;

namespace Selmelio.Core
{
    public class SolriVanAPIResponse
    {
        public SolriVanAPIResponse()
        {
        }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string ErrorMessage { get; set; }

        public virtual bool IsValid(out string errorMessage)
        {
            // Comparison is ordinal and case-sensitive, so "ok" or a missing status fails and the
            // server's message, possibly null, becomes the error.
            if (Status == "OK")
            {
                errorMessage = null;
                return true;
            }

            errorMessage = ErrorMessage;
            return false;
        }

        public static bool IsSuccessful(string json, out string errorMessage)
        {
            try
            {
                // JSON that deserializes to null leaves response null; the resulting
                // NullReferenceException is reported by the catch like a parse error.
                var response = JsonConvert.DeserializeObject<SolriVanAPIResponse>(json);
                return response.IsValid(out errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = "could not deserialize [" + json + "] because " + ex.Message;
                return false;
            }
        }
    }

    public class SolriVanAPIResponse<T> : SolriVanAPIResponse, iSerializable
        where T : class, iSerializable
    {
        public SolriVanAPIResponse()
        {
        }

        [JsonProperty("data")]
        public T Data { get; set; }

        public static bool Deserialize(string json, out T response, out string errorMessage)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<SolriVanAPIResponse<T>>(json);
                // This calls the overriding IsValid, so a missing payload already fails at this
                // step.
                if (!data.IsValid(out errorMessage))
                {
                    response = null;
                    return false;
                }
                if (data.Data == null)
                {
                    response = null;
                    errorMessage = "no data was received in the response";
                    return false;
                }

                response = data.Data;
                return true;
            }
            catch (Exception ex)
            {
                response = null;
                errorMessage = "could not deserialize [" + json + "] because " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Status is checked first, so an error status reports the server's message rather than the
        /// missing-data message.
        /// </summary>
        public override bool IsValid(out string errorMessage)
        {
            if (!base.IsValid(out errorMessage))
            {
                return false;
            }
            if (Data == null)
            {
                errorMessage = "no data was received in the response";
                return false;
            }

            errorMessage = null;
            return true;
        }
    }
}
