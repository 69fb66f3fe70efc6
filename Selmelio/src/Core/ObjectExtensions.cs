/*
 * Small conversions from objects, booleans and enums to other types, indented JSON through
 * Newtonsoft.Json, and random tokens drawn from letters and digits. The generic To defers to
 * Converters.
 */
using Newtonsoft.Json;

namespace Selmelio.Core;

public static class ObjectExtensions
{
	public static T To<T>(this object value) => Converters.To<T>(value);

	public static int ToInteger(this bool value) => value ? 1 : 0;

	public static int ToInteger(this bool? value) => (value ?? false).ToInteger();

	/// <summary>
	/// Enum.GetName returns null for a value that matches no named member, such as a combination of
	/// flags, so the value's own text is used then.
	/// </summary>
	public static string ToName(this Enum value) => Enum.GetName(value.GetType(), value) ?? value.ToString();

	public static int ToEnumValue(this Enum value) => Convert.ToInt32(value);

	public static string ToFormattedJson(this object value) => JsonConvert.SerializeObject(value, Formatting.Indented);

	/// <summary>
	/// A random token of letters and digits of the given length.
	/// </summary>
	public static string RandomString(this int length) => new string(Random.Shared.GetItems("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray(), length));
}
