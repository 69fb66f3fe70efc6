/*
 * String helpers for emptiness, case-insensitive comparison, escaping, hashing, list building,
 * trimming, placeholder filling and fuzzy word matching. The conversions to bool and integer defer
 * to Converters. Most helpers treat null input as empty or pass it through, so callers can chain
 * them on unchecked values.
 */
using System.Security.Cryptography;
using System.Text;

namespace Selmelio.Core;

public static class StringExtensions
{
	/// <summary>
	/// Whitespace-only text counts as empty, so OrDefault gives the fallback for "  " and the
	/// string AddToList starts a new list instead of appending to it.
	/// </summary>
	public static bool IsEmpty(this string value) => string.IsNullOrWhiteSpace(value);

	public static bool IsEmpty(this StringBuilder value) => value == null || value.Length == 0;

	public static bool IsSameAs(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

	public static string OrDefault(this string value, string fallback) => value.IsEmpty() ? fallback : value;

	/// <summary>
	/// URL-encodes the value for a query string or form post.
	/// </summary>
	public static string Escape(this string value) => Uri.EscapeDataString(value ?? string.Empty);

	public static string ToBase64(string value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));

	public static string ToMD5(this string value) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty)));

	public static string AddToList(this string list, string item, string separator) => list.IsEmpty() ? item : list + separator + item;

	/// <summary>
	/// The separator is added only before the second and later items, so adding "a" and then "b"
	/// with "," builds "a,b".
	/// </summary>
	public static StringBuilder AddToList(this StringBuilder list, string item, string separator) => (list.Length == 0 ? list : list.Append(separator)).Append(item);

	public static string DoReplace(this string value, string find, string replacement) => value?.Replace(find, replacement);

	public static string Strip(this string value, string toRemove) => value.DoReplace(toRemove, string.Empty);

	/// <summary>
	/// Removes punctuation but the double quotes and dashes that mark phrases and excluded words.
	/// </summary>
	public static string StripPunctuation(this string value) => new string(value.Where(c => !char.IsPunctuation(c) || c == '"' || c == '-').ToArray());

	public static string StripStarting(this string value, string prefix) => value != null && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? value.Substring(prefix.Length) : value;

	public static bool Exists(this string value, string part) => value != null && value.Contains(part, StringComparison.OrdinalIgnoreCase);

	public static string Left(this string value, int length) => value.Length <= length ? value : value.Substring(0, length);

	public static string Right(string value, int length) => value.Length <= length ? value : value.Substring(value.Length - length);

	/// <summary>
	/// Replaces every "{key}" in the text with the value.
	/// </summary>
	public static string PopulatePlaceholder(this string data, string key, string value) => data.Replace("{" + key + "}", value, StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// True when the words differ by at most one edit (two for words longer than four letters), ignoring case.
	/// </summary>
	public static bool IsCloseTo(this string value, string other)
	{
		value = (value ?? string.Empty).ToLowerInvariant();
		other = (other ?? string.Empty).ToLowerInvariant();
		// Longer words get more slack. "kitten" and "sitten" (6 letters) allow 2 edits, while
		// "cat" and "cut" allow 1.
		var allowed = Math.Max(value.Length, other.Length) > 4 ? 2 : 1;
		// Lengths that differ by more than the allowance can never be close, so "ab" against
		// "abcd" is rejected here without building any rows.
		if (Math.Abs(value.Length - other.Length) > allowed) return false;
		// This is a row-by-row edit distance. The first row is the cost of turning an empty prefix
		// into each prefix of other, that is 0, 1, 2 and so on.
		var previous = Enumerable.Range(0, other.Length + 1).ToArray();
		for (var i = 1; i <= value.Length; i++)
		{
			var current = new int[other.Length + 1];
			// Turning the first i letters of value into an empty string takes i deletions.
			current[0] = i;
			for (var j = 1; j <= other.Length; j++)
				current[j] = Math.Min(Math.Min(current[j - 1], previous[j]) + 1, previous[j - 1] + (value[i - 1] == other[j - 1] ? 0 : 1));
			// Only the last row is kept, so memory grows with the length of other and not with
			// both lengths.
			previous = current;
		}
		// The final cell is the full edit distance. "cat" against "dog" gives 3, which is more
		// than 1, so the result is false.
		return previous[other.Length] <= allowed;
	}

	public static bool ToBool(this string value) => Converters.ToBoolean(value);

	public static int ToInteger(this string value) => Converters.ToInteger(value);

	/// <summary>
	/// Enum values and their labels.
	/// </summary>
	public static Dictionary<int, string> ToEnumLabelDictionary<T>() where T : Enum => Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToDictionary(v => v.ToEnumValue(), v => v.ToName());
}
