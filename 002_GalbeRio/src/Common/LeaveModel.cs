/*
 * Plain data holders with only auto-properties and no logic. They group lists of timesheet,
 * calendar, leave and employee models so they can travel together as one object.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common
{
    public class Timesheets
    {
        public List<Models.TimesheetEntry> Entries { get; set; }
        public List<Models.TimesheetEntry> UnapprovedEntries { get; set; }
        public List<Models.TimesheetEntry> StaffEntries { get; set; }
        public List<Models.TimesheetEntry> PublishedShifts { get; set; }
        public List<Models.TimesheetEntry> EntriesWithTimeClocks { get; set; }
        public List<Models.TimeSheetNote> TimeSheetNotes { get; set; }
    }

    /// <summary>
    /// Pairs a StartTime and EndTime range with event, leave and employee lists. Nothing here
    /// checks that the range is ordered or that the lists are non-null.
    /// </summary>
    public class UpdateAvailabilityRequestModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<Models.CalendarEventModel> Events { get; set; }
        public List<Models.LeaveRequestModel> UpdatedLeaves { get; set; }
        public List<Models.EmployeeDto> ManagersToBeNotified { get; set; }
    }

    public class AvailabilitiesModel
    {
        public List<Models.CalendarEventModel> Availabilities { get; set; }
        public List<Models.LeaveRequestModel> ApprovedLeaves { get; set; }
        public List<Models.LeaveRequestModel> PendingLeaves { get; set; }
    }
}
