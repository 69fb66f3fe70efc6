namespace Selmelio.Module.Do
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// A field of a client form: its type, the variable it fills, the question it asks, its value
    /// and, for choices, its options.
    /// </summary>
    public class InputField
    {
        public InputField()
        {
        }

        public InputField(InputFieldTypes type, string variable, string question)
        {
            Type = type;
            Variable = variable;
            Question = question;
        }

        public InputField(InputFieldTypes type, string variable, string question, string value) : this(type, variable, question)
        {
            Value = value;
        }

        public InputField(Input input) : this(input.Type, input.Variable, input.Question, input.Value)
        {
        }

        [JsonProperty("type")]
        public InputFieldTypes Type { get; protected set; }

        [JsonProperty("variable")]
        public string Variable { get; set; }

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("options")]
        public List<InputFieldOption> Options { get; set; } = new List<InputFieldOption>();

        public void AddOption(string label, string value)
        {
            Options.Add(new InputFieldOption(label, value));
        }
    }

    /// <summary>
    /// One choice of a field, with the fields it reveals when chosen.
    /// </summary>
    public class InputFieldOption
    {
        public InputFieldOption(string label, string value)
        {
            Label = label;
            Value = value;
        }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("reveal")]
        public List<InputField> RevealedFields { get; set; } = new List<InputField>();

        public InputFieldOption Reveal(InputField[] fields)
        {
            RevealedFields.AddRange(fields);
            return this;
        }
    }

    /// <summary>
    /// The description of an input that a field can be built from.
    /// </summary>
    public class Input
    {
        public InputFieldTypes Type { get; set; }
        public string Variable { get; set; }
        public string Question { get; set; }
        public string Value { get; set; }
    }
}
