/*
 * Builds select input fields whose options come from an array of items or from an enum's labels.
 * Each New overload fills in defaults and passes on to the widest one. That overload adds one
 * option per item, in array order, with the label and value from the given getters and the fields
 * that choosing the option reveals.
 */
using Selmelio.Core;
using Selmelio.Module.Do.Fields;
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Selmelio.Module.Do.Fields {
    public class SelectField : InputField{
        /// <summary>
        /// Starts as an empty list so callers can add to it without a null check.
        /// </summary>
        [JsonProperty("fieldsToHideOnSelect")]
        public List<string> FieldsToHideOnSelect { get; set; } = new List<string>();

        public static SelectField New<T>(string variable, string label, string value, T[] items, Func<T, string> labelGetter, Func<T, string> valueGetter, Func<T, InputField[]> fieldsToReveal) {
            var output = new SelectField(variable, label, value);
            foreach (var item in items) {
                output.Options.Add(new InputFieldOption(labelGetter(item), valueGetter(item))
                                    .Reveal(fieldsToReveal(item)));
            }
            return output;
        }

        /// <summary>
        /// Wraps the single field in a one-element array.
        /// </summary>
        public static SelectField New<T>(string variable, string label, string value, T[] items, Func<T, string> labelGetter, Func<T, string> valueGetter, Func<T, InputField> fieldToReveal) => 
                    New(variable, label, value, items, labelGetter, 
                        (i) => valueGetter(i).ToString(), 
                        (i) => new [] { fieldToReveal(i) });

        /// <summary>
        /// Options made here reveal no fields.
        /// </summary>
        public static SelectField New<T>(string variable, string label, string value, T[] items, Func<T, string> labelGetter, Func<T, string> valueGetter) =>
                    New(variable, label, value, items, labelGetter,
                        (i) => valueGetter(i).ToString(),
                        (i) => new InputField[0]);

        /// <summary>
        /// Uses each item's Name as the label and its Id, as text, as the value.
        /// </summary>
        public static SelectField New<T>(string variable, string label, string value, T[] items) where T : Database.Collections.OfItem =>
                    New(variable, label, value, items, (i) => i.Name, (i) => i.Id.ToString());

        /// <summary>
        /// Numbers become text: a value of 3 is passed on as "3", and so is each item's number.
        /// </summary>
        public static SelectField New<T>(string variable, string label, int value, T[] items, Func<T, string> labelGetter, Func<T, int> valueGetter) =>
                    New(variable, label, value.ToString(), items, labelGetter, 
                        (i) => valueGetter(i).ToString());
        
        public static SelectField New<T>(string variable, string question, T value) where T : Enum =>
                    New<T>(variable, question, value?.ToEnumValue());

        /// <summary>
        /// default(int?) is null, so the field is built with a null value.
        /// </summary>
        public static SelectField New<T>(string variable, string question) where T : Enum =>
                    New<T>(variable, question, default(int?));

        /// <summary>
        /// Options are sorted by the dictionary's values, and each is added with its value and then
        /// its key as text.
        /// </summary>
        public static SelectField New<T>(string variable, string question, int? value) where T : Enum {
            var output = new SelectField(variable, question, value?.ToString());
            foreach (var option in StringExtensions.ToEnumLabelDictionary<T>().OrderBy((i) => i.Value))
                output.AddOption(option.Value, option.Key.ToString());
            return output;
        }
        public SelectField() {
            Type = InputFieldTypes.Select;
        }

        public SelectField(string variable, string question) : base(InputFieldTypes.Select, variable, question) {}
        public SelectField(string variable, string question, string value) : base(InputFieldTypes.Select, variable, question, value) { }
        /// <summary>
        /// Setting Type after base(input) makes the field a select whatever the input held.
        /// </summary>
        public SelectField(Input input) : base(input) {
            Type = InputFieldTypes.Select;
        }
    }
}
