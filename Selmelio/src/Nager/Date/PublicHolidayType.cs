namespace Nager.Date
{
    /// <summary>
    /// Type of public holiday
    /// </summary>
    public enum PublicHolidayType
    {
        /// <summary>
        /// Public holiday
        /// </summary>
        Public
    }
}
