/*
 * Groups one day's shifts and timesheet entries for an employee, with a submission-allowed flag,
 * and derives the entries that have no published shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeRio.Common.Models
{
    public class EmployeeShiftsAndTimesheets
    {
        public DateTime DayOfTheWeek { get; set; }
        public List<EmployeeShiftModel> Shifts { get; set; }
        public List<EmployeeTimesheetModel> EmployeeTimesheetEntries { get; set; }

        public bool IsSubmissionAllowed { get; set; }

        /// <summary>
        /// Returns null, not an empty list, when EmployeeTimesheetEntries is null; otherwise a new
        /// list of entries whose PublishedShiftId has no value.
        /// </summary>
        public List<EmployeeTimesheetModel> UnscheduledTimeSheet
        {
            get
            {
                var tses = EmployeeTimesheetEntries;
                if (tses == null)
                {
                    return null;
                }
                return tses.Where(etse => !etse.PublishedShiftId.HasValue).ToList();
            }
        }
        public List<EmployeeTimesheetModel> TimesheetEntries { get; set; }
    }
}
