/*
 * Defines the input field types and display modes as enums.
 */
using System.Reflection;

namespace Selmelio.Module.Do
{
	public enum InputFieldTypes
	{
		/// <summary>
		/// Explicit values fix each type's number, so adding a member does not renumber the rest;
		/// None is the only negative value.
		/// </summary>
		None					= -1,
		Text					= 0,
		Select					= 1,
		Textarea				= 2,
		Date					= 3,
		DateTime				= 4,  
		CheckBox				= 5,
		Hidden					= 6,
		Radio					= 7,
		Password				= 8,
		Upload					= 9,
		Confirmation			= 10,
		Label					= 11,
		CheckBoxList			= 12,
		Phone					= 13,
		SelectMultiple			= 14,
		Toggle					= 15,
		Search					= 16,
		Button					= 17,
		AutoComplete			= 18,
		Number					= 19,
		TinyMce					= 20,
		RadioList				= 21,
		RadioRow				= 22,
		CheckBoxRow				= 23,
		Color					= 24,
		Signature				= 25,
		DateTimeOffset			= 26,
		Range					= 27,
		TextArray				= 28,
		Email					= 29,
		Url						= 30,
		RadioToggles			= 31,
		Toggles					= 32,
		MFA						= 33,
		GooglePlacesAutocomplete = 34,
		/// <summary>
		/// Custom sits well apart from the contiguous range 0 to 34.
		/// </summary>
		Custom					= 999, //Must be 999.		
	}

	public enum DisplayModes
	{
		Modal,
		Panel,
		Dom,
	}
}
