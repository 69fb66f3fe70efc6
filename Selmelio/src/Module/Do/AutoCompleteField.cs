/*
 * Describes an autocomplete input that is serialized through Newtonsoft.Json under the listed
 * property names. New<T> creates it, recording the provider type's full name and setting the
 * inherited question and variable. Callers can chain HideOnSelect to collect the variables of
 * other fields.
 */
namespace Selmelio.Module.Do
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class AutoCompleteField : InputField
    {
        public static AutoCompleteField New<T>(string question, string variable, Dictionary<string, string> queryString = null)
        {
            return new AutoCompleteField(typeof(T)) { Question = question, Variable = variable, QueryString = queryString };
        }

        [JsonProperty("action")]
        public string Action { get; set; } = "do-autocomplete";

        [JsonProperty("fieldsToHideOnSelect")]
        public List<string> FieldsToHideOnSelect { get; set; } = new List<string>();

        private AutoCompleteField(Type provider)
        {
            Type = InputFieldTypes.AutoComplete;
            Provider = provider.FullName;
        }

        [JsonProperty("provider")]
        public string Provider { get; set; }

        [JsonProperty("queryString")]
        public Dictionary<string, string> QueryString { get; set; }

        [JsonProperty("appName")]
        public string AppName { get; set; }

        [JsonProperty("inputProvider")]
        public string InputProvider { get; set; }

        /// <summary>
        /// Stores only the other field's Variable, so that field needs its variable set before this
        /// call. It recreates the list if it was set to null, and returns the same instance for
        /// chaining.
        /// </summary>
        public AutoCompleteField HideOnSelect(InputField field)
        {
            if (FieldsToHideOnSelect == null)
                FieldsToHideOnSelect = new List<string>();

            FieldsToHideOnSelect.Add(field.Variable);
            return this;
        }
    }
}
