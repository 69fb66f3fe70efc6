using System;

namespace Nager.Date.Contract
{
    /// <summary>
    /// Tells which days are weekend days
    /// </summary>
    public interface IWeekendProvider
    {
        /// <summary>
        /// Checks if a date is a weekend date
        /// </summary>
        bool IsWeekend(DateTime dateTime);
    }
}
