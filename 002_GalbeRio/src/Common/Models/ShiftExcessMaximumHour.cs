/*
 * Per-shift result for one employee comparing shift hours with maximum hours, with the excess
 * amounts.
 */
namespace GalbeRio.Common.Models
{
    public class ShiftExcessMaximumHour
    {
        public int ScheduleShiftId { get; set; }
        public decimal ShiftExcessHours { get; set; }
        public decimal MaxHours { get; set; }
        public int EmployeeId { get; set; }
        public decimal ExcessHours { get; set; }
        public decimal ShiftHour { get; set; }
    }
}
