/*
 * Computes Easter Sunday by integer arithmetic and the first Advent Sunday relative to Christmas
 * Eve.
 */
using System;

namespace Nager.Date.Contract
{
    public class CatholicProvider : ICatholicProvider
    {
        public DateTime EasterSunday(int year)
        {
            // Tabular Easter calculation.
            var a = year % 19;
            var b = year / 100;
            var c = (b - (b / 4) - (((8 * b) + 13) / 25) + (19 * a) + 15) % 30;
            var d = c - ((c / 28) * (1 - (c / 28) * (29 / (c + 1)) * ((21 - a) / 11)));
            var e = d - ((year + (year / 4) + d + 2 - b + (b / 4)) % 7) + 28;
            var f = 3;
            // e is a March day; above 31 it rolls into April, so 2025 gives e 51 and April 20.
            if (e > 31)
            {
                f++;
                e = e - 31;
            }
            return new DateTime(year, f, e);
        }

        public DateTime AdventSunday(int year)
        {
            var d = new DateTime(year, 12, 24);
            // Sunday counts 0: in 2024 Christmas Eve is Tuesday, so 23 days back gives December 1.
            var dow = 21 + ((int)d.DayOfWeek);
            return d.AddDays(-dow);
        }
    }
}
