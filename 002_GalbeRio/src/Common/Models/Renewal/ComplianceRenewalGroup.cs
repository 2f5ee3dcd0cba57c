/*
 * A titled, observable list of renewal items that can serve as one header section in a grouped
 * list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Common.Models.Renewal
{
    public class ComplianceRenewalGroup : ObservableCollection<BaseComplianceRenewal>
    {
        public string HeaderName { get; set; }

        /// <summary>
        /// The ObservableCollection constructor copies the items, so later changes to the source
        /// list do not show up in the group.
        /// </summary>
        public ComplianceRenewalGroup(string headerName, List<BaseComplianceRenewal> source) : base(source)
        {
            HeaderName = headerName;
        }
    }
}
