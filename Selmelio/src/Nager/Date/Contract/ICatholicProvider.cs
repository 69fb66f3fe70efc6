using System;

namespace Nager.Date.Contract
{
    /// <summary>
    /// Catholic church dates
    /// </summary>
    public interface ICatholicProvider
    {
        /// <summary>
        /// Easter Sunday of the year
        /// </summary>
        DateTime EasterSunday(int year);

        /// <summary>
        /// First Sunday of Advent of the year
        /// </summary>
        DateTime AdventSunday(int year);
    }
}
