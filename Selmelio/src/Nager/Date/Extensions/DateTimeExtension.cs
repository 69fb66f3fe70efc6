using System;
using Nager.Date.Contract;

namespace Nager.Date.Extensions
{
    /// <summary>
    /// Extension for DateTime
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Checks if a date is a weekend date
        /// </summary>
        /// <param name="dateTime">The date.</param>
        /// <param name="countryCode">Country code to get weekend type for.</param>
        /// <returns>True if it's a weekend date. Otherwise false.</returns> 
        public static bool IsWeekend(this DateTime dateTime, CountryCode countryCode)
        {
            // Weekend days come from the country's weekend provider, so they are not assumed to be
            // Saturday and Sunday.
            return DateSystem.GetWeekendProvider(countryCode).IsWeekend(dateTime);
        }

        /// <summary>
        /// Shifts a date to another date. Default operation is by day of week. Parameters can further define specific actions
        /// for each day of week. If nothing is given then the day of week is used to shift the date by x days.
        /// </summary>
        /// <param name="value">The date to shift</param>
        /// <param name="saturday">Action to perform if day of week is Saturday.</param>
        /// <param name="sunday">Action to perform if day of week is Sunday.</param>
        /// <param name="monday">Optional action to perform if day of week is Monday.</param>
        /// <returns>Returns a new DateTime</returns>
        public static DateTime Shift(this DateTime value, Func<DateTime, DateTime> saturday, Func<DateTime, DateTime> sunday, Func<DateTime, DateTime> monday = null)
        {
            // The saturday and sunday actions are required; a null one throws
            // NullReferenceException when the date falls on that day.
            switch (value.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                    return saturday(value);
                case DayOfWeek.Sunday:
                    return sunday(value);
                case DayOfWeek.Monday:
                    // Without a Monday action a Monday date is returned unchanged.
                    return monday == null ? value : monday(value);
            }

            // Tuesday to Friday always pass through unchanged here.
            return value;
        }

        /// <summary>
        /// Shift weekdays depending on given day of week. Specific day of week shift actions must be given.
        /// </summary>
        /// <param name="value">Date to shift</param>
        /// <param name="monday">Shift action for Monday</param>
        /// <param name="tuesday">Shift action for Tuesday</param>
        /// <param name="wednesday">Shift action for Wednesday</param>
        /// <param name="thursday">Shift action for Thursday</param>
        /// <param name="friday">Shift action for Friday</param>
        /// <returns>Returns a new DateTime</returns>
        public static DateTime ShiftWeekdays(this DateTime value, Func<DateTime, DateTime> monday = null, Func<DateTime, DateTime> tuesday = null, Func<DateTime, DateTime> wednesday = null, Func<DateTime, DateTime> thursday = null, Func<DateTime, DateTime> friday = null)
        {
            // Every action is optional, and a missing one leaves that weekday unchanged.
            switch (value.DayOfWeek)
            {
                case DayOfWeek.Monday: return monday?.Invoke(value) ?? value;
                case DayOfWeek.Tuesday: return tuesday?.Invoke(value) ?? value;
                case DayOfWeek.Wednesday: return wednesday?.Invoke(value) ?? value;
                case DayOfWeek.Thursday: return thursday?.Invoke(value) ?? value;
                case DayOfWeek.Friday: return friday?.Invoke(value) ?? value;
            }

            // Saturday and Sunday never shift in this method.
            return value;
        }

        /// <summary>
        /// Shift weekend splitted
        /// </summary>
        /// <param name="value">The date to shift</param>
        /// <param name="dayOfWeek">Day of week</param>
        /// <param name="shift">Action to shift date</param>
        /// <returns></returns>
        public static DateTime Shift(this DateTime value, DayOfWeek dayOfWeek, Func<DateTime, DateTime> shift)
        {
            // Only a date on the given weekday is shifted; a null action or any other day returns
            // the date as is. For example, a Sunday with AddDays(1) becomes Monday.
            return shift == null
                ? 
                value
                :
                value.DayOfWeek != dayOfWeek
                ?
                value
                :
                shift(value);
        }
    }

}
