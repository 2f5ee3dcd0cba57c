/*
 * Full timesheet entry record covering entry type, position and site position, location, employee,
 * actual and scheduled times and breaks, approval details, lock state, signature and manager
 * sign-off flags, time-clock entries and notes.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class TimesheetEntry
    {
        /// <summary>
        /// A nullable Id sits beside a non-nullable TimesheetEntryId; they are separate properties
        /// and nothing here keeps them equal.
        /// </summary>
        public int? Id { get; set; }
        public int TimesheetEntryType { get; set; }
        public int? PositionId { get; set; }
        public int LocationId { get; set; }
        public string PositionName { get; set; }
        public int? SitePositionId { get; set; }
        public string SitePositionName { get; set; }
        public bool IsSignatureTimeClockEnabled { get; set; }
        public bool IsManagerSignOffEnabled { get; set; }
        public string LocationName { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeFirst { get; set; }
        public string EmployeeLast { get; set; }
        public EmployeeModel Employee { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public bool Approved { get; set; }
        /// <summary>
        /// Approved is a plain bool, while Rejected and IsLocked are nullable, so their null is
        /// separate from false.
        /// </summary>
        public bool? Rejected { get; set; }
        public bool? IsLocked { get; set; }
        public int? ApprovedById { get; set; }
        public double? ApprovedCost { get; set; }
        public DateTime? ApprovedDateTime { get; set; }
        public string ApproverName { get; set; }
        /// <summary>
        /// PublishedShiftId and the scheduled start, end and break values are all nullable, so an
        /// entry can carry no schedule.
        /// </summary>
        public int? PublishedShiftId { get; set; }
        public DateTime? SchedStartTime { get; set; }
        public DateTime? SchedEndTime { get; set; }
        public int? SchedBreakMinutes { get; set; }
        public int TimesheetEntryId { get; set; }
        public List<TimeClockEntryDto> TimeClockEntries { get; set; }
        public List<TimeSheetNote> TimeSheetNotes { get; set; }
    }
}
