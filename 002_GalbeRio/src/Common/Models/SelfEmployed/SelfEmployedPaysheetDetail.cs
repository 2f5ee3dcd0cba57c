/*
 * One line of a self-employed paysheet, tied to a timesheet entry. It holds the day, the timesheet
 * start and end, pay category and template rate, site, position and customer, break minutes,
 * hours, hourly amount and total pay.
 */
using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    public class SelfEmployedPaysheetDetail
    {
        public int PaySheetId { get; set; }
        public DateTime Day { get; set; }
        public int TimeSheetEntryId { get; set; }
        public DateTime TimesheetStart { get; set; }
        public DateTime TimesheetEnd { get; set; }
        public int? PayCategoryId { get; set; }
        public string PayCategoryName { get; set; }
        public int? PayTemplateRateId { get; set; }
        public int? PayGroupId { get; set; }
        public int EmployeeId { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public string SitePositionName { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int? TimeSheetEntryTypeId { get; set; }
        public int BreakMinutes { get; set; }
        public decimal Hours { get; set; }
        public decimal AmountPerHour { get; set; }
        /// <summary>
        /// Stored as given, not computed from Hours and AmountPerHour, unlike
        /// ShiftPayRate.TotalAmount.
        /// </summary>
        public decimal TotalPay { get; set; }
    }
}
