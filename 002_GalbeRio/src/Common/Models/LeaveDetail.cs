/*
 * Pairs a list of admin and manager employees with a list of timesheet entry types.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class LeaveDetail
    {
        public List<EmployeeDto> AdminAndManager { get; set; }
        public List<TimesheetEntryType> TimeSheetEntries { get; set; }
    }
}
