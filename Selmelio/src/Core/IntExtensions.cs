/*
 * Extension methods on int values and int collections that turn numbers into zero-padded or
 * grouped strings, month names, whole-number percentages and booleans, compute two daylight-saving
 * boundary dates for a year, and build filter-clause text from id lists. Each method stands alone.
 * The date methods step through days with the DateTime extensions Weekday and DateAdd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Core
{
    public static class IntExtensions
    {
        /// <summary>
        /// Left-pads with zeros: fCount starts at 10^(digits-1), and while v is below it a zero is
        /// prepended and fCount divided by 10. For example, v=7 and digits=3 goes 100 to "0", 10 to
        /// "00", then gives "007"; values already that wide get no padding.
        /// </summary>
        public static string FormatDigits(this int v, int digits)
        {

            string fResult = string.Empty;
            int fCount = 1;

            // Runs digits-1 times, so digits of 1 or less leaves fCount at 1 and skips the padding
            // loop.
            for (var i = 0; i <= digits - 2; i++)
            {
                fCount = fCount * 10;
            }

            while (fCount >= 10)
            {
                if (v < fCount)
                {
                    fResult = "0" + fResult;
                    fCount = fCount / 10;
                }
                else
                {
                    // Stops the loop once v reaches fCount, since every remaining place is filled
                    // by v's own digits.
                    fCount = 0;
                }
            }

            fResult = fResult + v.ToString();

            return fResult;
        }


        public static string MonthName(this int monthNumber)
        {
            switch (monthNumber)
            {
                case 1:
                    return "January";
                case 2:
                    return "February";
                case 3:
                    return "March";
                case 4:
                    return "April";
                case 5:
                    return "May";
                case 6:
                    return "June";
                case 7:
                    return "July";
                case 8:
                    return "August";
                case 9:
                    return "September";
                case 10:
                    return "October";
                case 11:
                    return "November";
                case 12:
                    return "December";
                default:
                    return "**INVALID MONTH**";
            }
        }

        /// <summary>
        /// fTotal is the divisor and fCNT the part, so 4.Percentage(1) gives 25. Math.Round here
        /// rounds midpoints to the even neighbour. A zero in either argument returns 0, which also
        /// avoids dividing by zero.
        /// </summary>
        public static double Percentage(this int fTotal, int fCNT)
        {

            if (fCNT == 0)
            {
                return 0;
            }

            if (fTotal == 0)
            {
                return 0;
            }

            return Math.Round((double)fCNT / fTotal * 100);
        }

        public static bool ToBool(this int value)
        {
            // Only strictly positive values are true; zero and negatives give false.
            if (value > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static DateTime DSTStartDate(this int fYear)
        {

            var resultDate = new DateTime(fYear, 3, 1);
            var countSundays = 0;

            // Walks forward from 1 March until the second day whose Weekday(1) is 1, then returns
            // that day at 02:00.
            while (countSundays != 2)
            {
                if (resultDate.Weekday(1) == 1)
                {
                    countSundays++;
                }

                // Stops advancing once the count is reached, so resultDate stays on the matching
                // day instead of moving past it.
                if (countSundays < 2)
                {
                    resultDate = resultDate.DateAdd("d", 1);
                }
            }

            return resultDate.AddHours(2);

        }

        public static DateTime DSTEndDate(this int fYear)
        {

            var resultDate = new DateTime(fYear, 11, 1);
            int countSundays = 0;

            // Same walk as DSTStartDate, from 1 November to the first day whose Weekday(1) is 1.
            while (countSundays != 1)
            {
                if (resultDate.Weekday(1) == 1)
                {
                    countSundays++;
                }

                if (countSundays < 1)
                {
                    resultDate = resultDate.DateAdd("d", 1);
                }
            }

            return resultDate.AddHours(2);
        }

        public static string Quote(this int fValue) => fValue.ToString();

        public static double ToDouble(this int value) => Convert.ToDouble(value);

        public static double ToPercentageOf(this int value, int total) => value.ToDouble().ToPercentageOf(total.ToDouble());

        public static double ToPercentageOf(this int value, double total) => value.ToDouble().ToPercentageOf(total);

        public static string ToClause(this List<int> idArray) => idArray.ToClause("id");

        /// <summary>
        /// For [3, 5] and "id", each value becomes "id = 3" and "id = 5", joined as "id = 3 or id =
        /// 5".
        /// </summary>
        public static string ToClause(this List<int> idArray, string field) => idArray.Select(i => $"{field} = {i}").Join(" or ");
        public static string ToClause(this int[] idArray) => idArray.ToList().ToClause();

        public static string ToNotClause(this IEnumerable<int> idArray) => idArray.ToNotClause("id");

        /// <summary>
        /// For [3, 5], the parts are joined with "and" to give "id &lt;&gt; 3 and id &lt;&gt; 5".
        /// </summary>
        public static string ToNotClause(this IEnumerable<int> idArray, string field) => idArray.Select(id => $"{field} <> {id}").Join(" and ");

        public static string ToStringList(this IEnumerable<int> arr) => arr.Select(i => i.ToString()).Join(",");

        // Used when using a method as opposed to a constant to provide sensible defaults.
        public static int OrDefault(this int val, Func<int> defaultValueIfEmpty) => val == default ? defaultValueIfEmpty() : val;

        /// <summary>
        /// Zero counts as empty because it is default(int).
        /// </summary>
        public static int OrDefault(this int val, int defaultValueIfEmpty) => val == default ? defaultValueIfEmpty : val;

        /// <summary>
        /// Negatives become 0; positive values pass through.
        /// </summary>
        public static int AsZeroIfEmpty(this int val) => val > 0 ? val : 0;

        /// <summary>
        /// "n0" adds group separators for the current culture and no decimals, so 1234567 becomes
        /// "1,234,567" under English settings.
        /// </summary>
        public static string AsFormatted(this int val) => string.Format("{0:n0}", val);

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        public static bool IsBetween(this int val, int min, int max) => val >= min && val <= max;
    }
}
