using System;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// One entry of a site's daily occurrence log. It is a submitted report of the occurrence log
    /// template, so it carries the report's dates, site and submitter.
    /// </summary>
    public class DigitalOccurenceLog : ComplianceSubmitted
    {
        public int Id { get; set; }
        public int? SiteId { get; set; }
        public string Note { get; set; }
        public bool ShowToCustomer { get; set; }
        public bool IsSubmittedByManager { get; set; }
    }
}
