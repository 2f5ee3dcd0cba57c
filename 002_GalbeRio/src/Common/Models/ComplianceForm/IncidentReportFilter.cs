/*
 * Collects the criteria for filtering incident reports: site, customer, employee, template, patrol
 * site, an optional start and end date with separate default dates, and whether approved reports
 * show.
 */
using System;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class IncidentReportFilter
    {
        public Position Site { get; set; }
        public GalbeRio.Common.Models.Location Customer { get; set; }
        public EmployeeModel Employee { get; set; }
        public ComplianceTemplate Template { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool ShowApproved { get; set; }
        public PatrolSite PatrolSite { get; set; }
        public DateTime? DefaultStartDate { get; set; }
        public DateTime? DefaultEndDate { get; set; }
    }
}
