/*
 * One shift's times, break, deleted flag and optional employee, used as the Shifts input of
 * GetShiftExcessHourRequest.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class ShiftMaxHourDetailDTO
    {
        public int ShiftId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMins { get; set; }
        public bool IsDeleted { get; set; }
    }
}
