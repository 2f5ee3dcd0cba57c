/*
 * A shift as used in subcontractor sharing, with its times, break and end type and the assigned
 * employee. It also carries the company, subcontractor, customer, site and location, plus the
 * delegation, auto-publish and sharing flags. Unlike ScheduleShift, EndType is typed as
 * EndTypeEnum here.
 */
using GalbeRio.Common.Helpers;

namespace GalbeRio.Common.Models
{
    public class SubbySharingShift
    {
        public int ShiftID { get; set; }
        public int? PublishedShiftID { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public EndTypeEnum EndType { get; set; }
        public int? EmployeeID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeSubcontractorAbbreviation { get; set; }
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public int? SubcontractorID { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public string SubcontractorName { get; set; }
        public int? LocationID { get; set; }
        public int? CustomerID { get; set; }
        public int? SiteID { get; set; }
        public string Customer { get; set; }
        public bool IsShiftSubcontractor { get; set; }
        public bool DelegatedShift { get; set; }
        public bool AutoPublishEnabled { get; set; }
        public bool IsShared { get; set; }
        /// <summary>
        /// Null names interpolate as empty text, so a shift with no employee gives a single space.
        /// </summary>
        public string FullName => $"{FirstName} {LastName}";
    }
}
