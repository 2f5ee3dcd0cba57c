/*
 * Request for shift excess hours for one company and employee, with an optional week start and end
 * and the shift details to check.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class GetShiftExcessHourRequest
    {
        public int CompanyId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime? WeekStart { get; set; }
        public DateTime? WeekEnd { get; set; }
        public IEnumerable<ShiftMaxHourDetailDTO> Shifts { get; set; }
    }
}
