/*
 * Holds a postal address with optional coordinates and a per-address time-clock distance value,
 * and builds one display line from its text parts and the names of its State and Country.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalbeRio.Common.Models
{
    public class Address
    {
        public int AddressID { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public State State { get; set; }
        public Country Country { get; set; }
        public string PostCode { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? MobileTimeClockMaximumDistance { get; set; }
        /// <summary>
        /// Joins the trimmed, non-blank parts with ", " in the order Address1, Address2, City,
        /// state name, country name; for example Address1 " 12 High St " and City "Leeds" alone
        /// give "12 High St, Leeds".
        /// </summary>
        public string AddressDisplayText
        {
            get
            {
                var addressSpecifics = new List<string>();

                // A null Address1 makes the left side a null int, and null > 0 is false, so null
                // and whitespace-only values are both skipped.
                if (Address1?.Trim().Length > 0)
                {
                    addressSpecifics.Add(Address1.Trim());
                }

                if (Address2?.Trim().Length > 0)
                {
                    addressSpecifics.Add(Address2.Trim());
                }

                if (City?.Trim().Length > 0)
                {
                    addressSpecifics.Add(City.Trim());
                }

                if (State?.StateName.Trim().Length > 0)
                {
                    addressSpecifics.Add(State?.StateName.Trim());
                }

                if (Country?.CountryName.Trim().Length > 0)
                {
                    addressSpecifics.Add(Country?.CountryName.Trim());
                }

                // If every part is skipped, the fixed text "N/A" is returned instead of an empty
                // string.
                return addressSpecifics.Any() ? string.Join(", ", addressSpecifics) : "N/A";
            }
        }
    }
}
