/*
 * Country record with a default date format, a default currency code, an active flag and its
 * states; selection lists show its CountryName.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class Country : BaseSelectionModel
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string DefaultDateFormat { get; set; }
        public string DefaultCurrencyCode { get; set; }
        public bool IsActive { get; set; }
        public List<State> States { get; set; }

        public override string SelectionListDisplayText => CountryName;
    }
}
