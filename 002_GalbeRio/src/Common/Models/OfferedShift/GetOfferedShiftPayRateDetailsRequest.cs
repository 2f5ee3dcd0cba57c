/*
 * Request for the pay rate details of an offered shift for one employee and company. It gives the
 * break minutes, an optional week range and a flag to fetch all of the staff's shifts in that
 * week.
 */
using System;

namespace GalbeRio.Common.Models.OfferedShift
{
    public class GetOfferedShiftPayRateDetailsRequest
    {
        public int ShiftId { get; set; }
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public int BreakMins { get; set; }
        public DateTime? WeekStart { get; set; }
        public DateTime? WeekEnd { get; set; }
        public bool FetchAllStaffShiftInWeek { get; set; }
    }
}
