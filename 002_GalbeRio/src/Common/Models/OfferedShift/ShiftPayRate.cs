/*
 * One pay rate segment of an employee's shift. It holds the site and position, the scheduled and
 * paid time spans, the pay category, the hourly amount and hours, and overtime markers.
 */
using System;

namespace GalbeRio.Common.Models.OfferedShift
{
    public class ShiftPayRate
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public int? PayGroupId { get; set; }
        public int SiteId { get; set; }
        public int? SitePositionId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime PayStartTime { get; set; }
        public DateTime PayEndTime { get; set; }
        public int? PayCategoryId { get; set; }
        public string PayCategory { get; set; }
        public decimal AmountPerHour { get; set; }
        public decimal Hours { get; set; }
        public int? PayTemplateRateId { get; set; }
        public bool IsTouch { get; set; }
        public bool IsOvertime { get; set; }
        public int DayNo { get; set; }
        public decimal? FromHours { get; set; }
        public bool IsOTCategoryComplete { get; set; }
        /// <summary>
        /// Computed on every read and never stored: 25.50 per hour times 8 hours gives 204.00, so
        /// changing either input changes the total at once.
        /// </summary>
        public decimal TotalAmount => AmountPerHour * Hours;

        public string OvertimePeriod { get; set; }

    }
}
