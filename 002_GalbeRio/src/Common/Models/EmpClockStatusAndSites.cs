/*
 * Combines a paginated list of submitted compliance records with a flag for whether the employee
 * is clocked in.
 */
using GalbeRio.Common.Models;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Common.Models
{
    public class EmpClockStatusAndSites
    {
        public Pagination<ComplianceSubmitted> PaginatedSites { get; set; }
        public bool IsClockedIn { get; set; }
    }
}
