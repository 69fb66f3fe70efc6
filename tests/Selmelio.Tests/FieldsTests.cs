/*
 * Checks how form fields serialize to JSON and back: the autocomplete field's provider and
 * hidden-field list, a button's omitted optional members, a select field's options with their
 * revealed fields, and options built from enums.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selmelio.Module.Do;
using Selmelio.Module.Do.Fields;
using Xunit;

namespace Selmelio.Tests;

public class FieldsTests
{
	/// <summary>
	/// The members are declared out of alphabetical order, so the expected option list shows that
	/// options come back sorted by label.
	/// </summary>
	public enum Size { Small, Large, Medium }
	/// <summary>
	/// Default shares the value 2 with Medium, and the test expects only one option for each
	/// distinct value: 1, 2 and 3.
	/// </summary>
	public enum Grade { Low = 1, Medium = 2, Default = 2, High = 3 }

	[Fact]
	public void FieldsSerializeToTheFormJson()
	{
		var name = new InputField(InputFieldTypes.Text, "name", "Name?");
		var phone = new InputField(InputFieldTypes.Phone, "phone", "Phone?");
		var search = AutoCompleteField.New<FieldsTests>("Find", "find", new() { { "q", "1" } }).HideOnSelect(name);
		var json = JObject.Parse(JsonConvert.SerializeObject(search));
		Assert.Equal((int)InputFieldTypes.AutoComplete, json["type"]);
		Assert.Equal(typeof(FieldsTests).FullName, json["provider"]);
		Assert.Equal(new[] { "name" }, json["fieldsToHideOnSelect"].ToObject<string[]>());
		Assert.Equal("find", json["variable"]);

		var button = JObject.Parse(JsonConvert.SerializeObject(new ButtonField("save")));
		Assert.Equal("save", button["action"]);
		// These members must be absent from the JSON rather than written as null tokens, because a
		// null token would not be a null reference here.
		Assert.Null(button["id"]);
		Assert.Null(button["vars"]);
		Assert.Null(button["post"]);

		// Labels map to upper case, and only option "a" reveals the name and phone fields, which
		// must survive deserialization as nested fields.
		var select = SelectField.New("contact", "How?", "b", new[] { "a", "b" }, i => i.ToUpper(), i => i, i => i == "a" ? new[] { name, phone } : new InputField[0]);
		var copy = JsonConvert.DeserializeObject<SelectField>(JsonConvert.SerializeObject(select));
		Assert.Equal((InputFieldTypes.Select, "contact", "How?", "b"), (copy.Type, copy.Variable, copy.Question, copy.Value));
		Assert.Equal(new[] { "A", "B" }, copy.Options.Select(o => o.Label));
		Assert.Equal(new[] { "name", "phone" }, copy.Options[0].RevealedFields.Select(f => f.Variable));
		Assert.Empty(copy.Options[1].RevealedFields);

		var sizes = SelectField.New("size", "Size?", Size.Medium);
		// An enum default is stored as its numeric string, so Medium becomes "2".
		Assert.Equal("2", sizes.Value);
		Assert.Equal(new[] { ("Large", "1"), ("Medium", "2"), ("Small", "0") }, sizes.Options.Select(o => (o.Label, o.Value)));
		Assert.Null(SelectField.New<Size>("size", "Size?").Value);
		Assert.Equal(new[] { "1", "2", "3" }, SelectField.New<Grade>("grade", "Grade?").Options.Select(o => o.Value).Order());
		// Even when built from an Input of another type, the field reports Select.
		Assert.Equal(InputFieldTypes.Select, new SelectField(new Input { Type = InputFieldTypes.Text, Variable = "v" }).Type);
	}
}
