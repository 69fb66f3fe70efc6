using System.Globalization;

namespace Selmelio.Core;

public static class DateTimeExtensions
{
	/// <summary>
	/// The "no date" value.
	/// </summary>
	public static DateTime Never { get; } = DateTime.MinValue;

	public static bool IsNever(this DateTime value) => value == Never;

	/// <summary>
	/// Reads ISO text such as "2024-05-01T10:00:00Z" as universal time.
	/// </summary>
	public static DateTime FromUniversalDate(string value) => DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

	public static string ToDatabaseDateTime(this DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

	/// <summary>
	/// Day of the week from 1 to 7, counted from firstDayOfWeek (1 is Sunday, 2 is Monday...).
	/// </summary>
	public static int Weekday(this DateTime value, int firstDayOfWeek) => ((int)value.DayOfWeek - (firstDayOfWeek - 1) + 7) % 7 + 1;

	/// <summary>
	/// Adds a number of intervals: "yyyy" years, "q" quarters, "m" months, "ww" weeks, "d" days, "h" hours, "n" minutes, "s" seconds.
	/// </summary>
	public static DateTime DateAdd(this DateTime value, string interval, int number) => interval.ToLowerInvariant() switch
	{
		"yyyy" => value.AddYears(number),
		"q" => value.AddMonths(number * 3),
		"m" => value.AddMonths(number),
		"ww" => value.AddDays(number * 7),
		"h" => value.AddHours(number),
		"n" => value.AddMinutes(number),
		"s" => value.AddSeconds(number),
		_ => value.AddDays(number),
	};
}
