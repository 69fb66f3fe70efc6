namespace Selmelio.Core;

public static class CollectionExtensions
{
	public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);

	public static string ToStringList(this IEnumerable<string> values) => values.Join(",");

	public static List<int> ToIntegerList(this string[] values) => values.Select(v => v.ToInteger()).ToList();

	public static List<string> ToLower(this List<string> values) => values.Select(v => v.ToLower()).ToList();

	/// <summary>
	/// Runs the action on every item; items may be processed concurrently.
	/// </summary>
	public static void Process<T>(this IEnumerable<T> items, Action<T> action) => Parallel.ForEach(items, action);

	/// <summary>
	/// Runs the action on every item, reporting the percentage done before each.
	/// </summary>
	public static void ForEach<T>(this T[] items, Action<double> progressPct, Action<T> action)
	{
		for (var i = 0; i < items.Length; i++)
		{
			progressPct(100d * i / items.Length);
			action(items[i]);
		}
	}

	/// <summary>
	/// The value of the key, or the default when the key is missing.
	/// </summary>
	public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> values, TKey key) => values.TryGetValue(key, out var value) ? value : default;

	/// <summary>
	/// A missing key gives an empty string, the same as a stored empty value.
	/// </summary>
	public static string Get(this Dictionary<string, string> values, string key) => values.Get<string, string>(key) ?? string.Empty;

	/// <summary>
	/// The value of the key converted to T; a TimeSpan is read from its total seconds.
	/// </summary>
	public static T Get<T>(this Dictionary<string, string> values, string key) => typeof(T) == typeof(TimeSpan)
		? (T)(object)TimeSpan.FromSeconds(values.Get<double>(key))
		: TypeConverters.TypeConverters.To<T>(values.Get(key));

	public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> values, TKey key, TValue value) => values[key] = value;

	/// <summary>
	/// Copies the entries of other into values, overwriting, and returns values.
	/// </summary>
	public static Dictionary<string, string> Extend(this Dictionary<string, string> values, Dictionary<string, string> other)
	{
		foreach (var pair in other)
			values[pair.Key] = pair.Value;
		return values;
	}

	public static bool TryRemove(this Dictionary<string, string> values, string key) => values.Remove(key);

	/// <summary>
	/// Adds the value under key when it is set and differs from the existing value.
	/// </summary>
	public static void Include<TValue>(this Dictionary<string, string> values, string key, TValue value, TValue existingValue)
	{
		if (value != null && !EqualityComparer<TValue>.Default.Equals(value, existingValue))
			values[key] = Converters.ToString(value);
	}
}
