/*
 * A list of employee shift-and-timesheet entries under a header; the constructor copies the given
 * items into this list.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.StaffTimeSheet
{
    public class EmployeeTimesheetAndShiftGroup : List<EmployeeShiftsAndTimesheets>
    {
        public string HeaderName { get; set; }

        public EmployeeTimesheetAndShiftGroup(string headerName, List<EmployeeShiftsAndTimesheets> source) : base(source)
        {
            HeaderName = headerName;
        }
    }
}
