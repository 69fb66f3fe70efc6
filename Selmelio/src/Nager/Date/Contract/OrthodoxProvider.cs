/*
 * Computes Orthodox Easter Sunday by modular arithmetic, returning a date from April 3 to May 8.
 */
using System;

namespace Nager.Date.Contract
{
    public class OrthodoxProvider : IOrthodoxProvider
    {
        public DateTime EasterSunday(int year)
        {
            var a = year % 19;
            var b = year % 7;
            var c = year % 4;
            var d = (19 * a + 16) % 30;
            var e = (2 * c + 4 * b + 6 * d) % 7;
            var f = ((19 * a + 16) % 30 + e + 3);
            // For 2024, f is 35, so the date is May 5.
            var m = f > 30 ? 5 : 4;
            var d2 = f > 30 ? f - 30 : f;
            return new DateTime(year, m, d2);
        }
    }
}
