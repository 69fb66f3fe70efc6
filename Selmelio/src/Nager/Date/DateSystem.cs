using System;
using System.Collections.Generic;
using System.Linq;
using Nager.Date.Contract;
using Nager.Date.Extensions;
using Nager.Date.Model;

namespace Nager.Date
{
    /// <summary>
    /// Public holidays and weekends by country
    /// </summary>
    public static class DateSystem
    {
        private static readonly ICatholicProvider CatholicProvider = new CatholicProvider();
        private static readonly IWeekendProvider WeekendProvider = new SaturdaySundayWeekendProvider();

        /// <summary>
        /// Checks if the date is a public holiday observed across the whole country
        /// </summary>
        public static bool IsPublicHoliday(DateTime date, CountryCode countryCode)
        {
            return GetPublicHolidays(date.Year, countryCode).Any(o => o.Date == date.Date);
        }

        /// <summary>
        /// Weekend days of the country
        /// </summary>
        public static IWeekendProvider GetWeekendProvider(CountryCode countryCode)
        {
            return WeekendProvider;
        }

        /// <summary>
        /// The holidays of a year, on the day they are observed
        /// </summary>
        private static IEnumerable<PublicHoliday> GetPublicHolidays(int year, CountryCode countryCode)
        {
            // Canada: a holiday on a weekend is observed on the following Monday.
            var easterSunday = CatholicProvider.EasterSunday(year);
            var firstSeptember = new DateTime(year, 9, 1);
            var labourDay = firstSeptember.AddDays(((int)DayOfWeek.Monday - (int)firstSeptember.DayOfWeek + 7) % 7);

            return new[]
            {
                new PublicHoliday(Observed(new DateTime(year, 1, 1)), "New Year's Day", "New Year's Day", countryCode),
                new PublicHoliday(easterSunday.AddDays(-2), "Good Friday", "Good Friday", countryCode),
                new PublicHoliday(Observed(new DateTime(year, 7, 1)), "Canada Day", "Canada Day", countryCode),
                new PublicHoliday(labourDay, "Labour Day", "Labour Day", countryCode),
                new PublicHoliday(Observed(new DateTime(year, 12, 25)), "Christmas Day", "Christmas Day", countryCode),
            };
        }

        private static DateTime Observed(DateTime date) => date.Shift(saturday => saturday.AddDays(2), sunday => sunday.AddDays(1));

        private class SaturdaySundayWeekendProvider : IWeekendProvider
        {
            public bool IsWeekend(DateTime dateTime) => dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday;
        }
    }
}
