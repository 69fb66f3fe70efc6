/*
 * Date arithmetic that skips weekends, with public holidays for Canada looked up through
 * Nager.Date. AddBusinessHours hands whole days to AddBusinessDays, adds the remaining hours as
 * clock time, and moves a result that lands on a weekend to Monday at 8:00. AddBusinessDays first
 * moves a weekend or afternoon start forward, then steps day by day counting only weekdays.
 * Negative or zero amounts return the date unchanged in both methods.
 */
using Nager.Date;
using System;

namespace Selmelio.Core
{
    public static class NagerExtensions
    {
        public static DateTime AddBusinessHours(this DateTime date, int hours)
        {
            if (hours < 0) return date;
            if (hours == 0) return date;

            if(hours > 24)
            {
                // Whole days are hours divided by 24, rounded down: 50 hours gives 2 business days
                // plus 2 clock hours. Exactly 24 hours skips this branch and is added as 24 clock
                // hours.
                var addedDays = Converters.ToInteger(Math.Floor(Converters.ToDouble((int?)hours) / 24d));
                date = date.AddBusinessDays(addedDays);
                hours = hours % 24;
            }
            date = date.AddHours(hours);
            if (date.DayOfWeek == DayOfWeek.Saturday) return new DateTime(date.AddDays(2).Year, date.AddDays(2).Month, date.AddDays(2).Day, 8, 0, 0);
            if (date.DayOfWeek == DayOfWeek.Sunday) return new DateTime(date.AddDays(1).Year, date.AddDays(1).Month, date.AddDays(1).Day, 8, 0, 0);

            return date;
        }

        public static DateTime AddBusinessDays(this DateTime date, int days)
        {
            if (days < 0) return date;
            if (days == 0) return date;

            var offset = 0;
            // Start adjustment: Saturday moves 2 days, Sunday 1, and a weekday at 13:00 or later
            // moves 1 (3 from Friday, landing on Monday). E.g. Friday 15:00 plus 1 day moves to
            // Monday 15:00, then the loop gives Tuesday 15:00.
            if (date.DayOfWeek == DayOfWeek.Saturday)
            {
                offset += 2;
            }
            else if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                offset += 1;
            }
            else if (date.Hour > 12)
            {
                // process after noon becomes next day
                offset += 1;

                if (date.DayOfWeek == DayOfWeek.Friday)
                {
                    offset += 2;
                }
            }

            // Weekend days inside the span are not business days, so only weekdays are counted.
            date = date.AddDays(offset);
            for (var added = 0; added < days;)
            {
                date = date.AddDays(1);
                if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday) added++;
            }
            if (date.DayOfWeek == DayOfWeek.Saturday) date = date.AddDays(2);
            if (date.DayOfWeek == DayOfWeek.Sunday) date = date.AddDays(1);

            // A holiday on the result moves it to the next weekday. The check runs once, and
            // holidays passed inside the span still count as business days.
            if (IsPublicHoliday(date))
            {
                date = date.AddDays(1);
                if (date.DayOfWeek == DayOfWeek.Saturday) date = date.AddDays(2);
                if (date.DayOfWeek == DayOfWeek.Sunday) date = date.AddDays(1);
            }

            return date;
        }

        public static bool IsPublicHoliday(this DateTime date)
        {
            // https://docs.nager.at/Nager.Date/
            return DateSystem.IsPublicHoliday(date, CountryCode.CA);
        }
    }
}
