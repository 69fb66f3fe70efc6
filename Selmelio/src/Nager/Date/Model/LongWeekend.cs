using System;

namespace Nager.Date.Model
{

    /// <summary>
    /// Long weekend object. 
    /// </summary>
    public class LongWeekend
    {
        /// <summary>
        /// Start
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Day count
        /// </summary>
        public int DayCount => EndDate.Subtract(StartDate).Days + 1;

        /// <summary>
        /// Bridge day?
        /// </summary>
        public bool Bridge { get; set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>The string to return.</returns>
        public override string ToString()
        {
            // DayCount is inclusive, so a Friday-to-Sunday weekend shows 3: a two-day difference
            // plus one.
            return $"{StartDate} - {EndDate} ({DayCount})";
        }
    }

}
