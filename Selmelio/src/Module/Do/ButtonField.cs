/*
 * Button input that serializes an action plus an optional id, query variables and post values,
 * with those three left out of the JSON while they are null.
 */
namespace Selmelio.Module.Do
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class ButtonField : InputField
    {
        public ButtonField(string action)
        {
            Type = InputFieldTypes.Button;
            Action = action;
        }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Id { get; set; }

        /// <summary>
        /// Serialized under the name vars, not queryString.
        /// </summary>
        [JsonProperty("vars", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, string> QueryString { get; set; }

        [JsonProperty("post", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, string> Post { get; set; }
    }
}
