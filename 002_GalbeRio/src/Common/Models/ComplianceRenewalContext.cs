/*
 * Groups a list of employee renewals and a list of security licenses with an integer count of
 * required compliance items.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.Common.Models
{
    public class ComplianceRenewalContext
    {
        public List<EmployeeRenewal> EmployeeRenewals { get; set; }
        public List<SecurityLicense> SecurityLicenses { get; set; }
        public int RequiredComplianceCount { get; set; }
    }
}
