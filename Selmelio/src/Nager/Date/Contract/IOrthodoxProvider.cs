using System;

namespace Nager.Date.Contract
{
    /// <summary>
    /// Orthodox church dates
    /// </summary>
    public interface IOrthodoxProvider
    {
        /// <summary>
        /// Easter Sunday of the year
        /// </summary>
        DateTime EasterSunday(int year);
    }
}
