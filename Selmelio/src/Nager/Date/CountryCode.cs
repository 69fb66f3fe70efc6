namespace Nager.Date
{
    /// <summary>
    /// ISO 3166-1 alpha-2 country codes
    /// </summary>
    public enum CountryCode
    {
        /// <summary>
        /// Canada
        /// </summary>
        CA
    }
}
