using System;

namespace Nager.Date.Model
{

    /// <summary>
    /// Public holiday object.
    /// </summary>
    public class PublicHoliday
    {
        /// <summary>
        /// The date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Local name
        /// </summary>
        public string LocalName { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Country code
        /// </summary>
        public CountryCode CountryCode { get; set; }

        /// <summary>
        /// Fixed day/month holiday. Valid every year.
        /// </summary>
        public bool Fixed { get; set; }

        /// <summary>
        /// Is a public holiday _globally_ valid?
        /// </summary>
        public bool Global => !(Counties?.Length > 0);

        /// <summary>
        /// Eligible subdivision codes where the public holiday is valid.
        /// </summary>
        public string[] Counties { get; set; }

        /// <summary>
        /// Type of holiday: public, optional, etc.
        /// </summary>
        public PublicHolidayType Type { get; set; }

        /// <summary>
        /// Launch year of a new holiday
        /// </summary>
        public int? LaunchYear { get; set; }

        /// <summary>
        /// Constructor. Where only day & month is given.
        /// </summary>
        /// <param name="year">year.</param>
        /// <param name="month">Month.</param>
        /// <param name="day">Day.</param>
        /// <param name="localName">Local name.</param>
        /// <param name="englishName">English name.</param>
        /// <param name="countryCode">Country code.</param>
        /// <param name="launchYear">Launch year. Or null if unknown.</param>
        /// <param name="counties">Subdivision codes where holiday is valid or null for holiday is global.</param>
        /// <param name="type">Public, optional, etc.</param>
        public PublicHoliday(int year, int month, int day, string localName, string englishName, CountryCode countryCode, int? launchYear = null, string[] counties = null, PublicHolidayType type = PublicHolidayType.Public)
        {
            // Builds the date from its parts, so an impossible day such as February 30 throws
            // ArgumentOutOfRangeException.
            Date = new DateTime(year, month, day);
            LocalName = localName;
            Name = englishName;
            CountryCode = countryCode;
            // This constructor always marks the holiday as fixed, while the DateTime constructor
            // always marks it as not fixed.
            Fixed = true;
            Type = type;
            LaunchYear = launchYear;
            // An empty array is left as null, so both null and empty counties make Global true.
            if (counties?.Length > 0) 
                Counties = counties;
        }

        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="localName">Local name.</param>
        /// <param name="englishName">English name.</param>
        /// <param name="countryCode">Country code.</param>
        /// <param name="launchYear">Launch year. Or null if unknown.</param>
        /// <param name="counties">Subdivision codes where holiday is valid or null for holiday is global.</param>
        /// <param name="type">Public, optional, etc.</param>
        public PublicHoliday(DateTime date, string localName, string englishName, CountryCode countryCode, int? launchYear = null, string[] counties = null, PublicHolidayType type = PublicHolidayType.Public)
        {
            Date = date;
            LocalName = localName;
            Name = englishName;
            CountryCode = countryCode;
            // Dates passed in whole, such as ones derived from Easter, are never treated as fixed
            // day/month holidays.
            Fixed = false;
            Type = type;
            LaunchYear = launchYear;
            if (counties?.Length > 0)
                Counties = counties;
        }

        /// <summary>
        /// To text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the date and English name are printed; LocalName, counties and type are left
            // out.
            return $"{Date:yyyy-MM-dd} {Name}";
        }
    }

}
