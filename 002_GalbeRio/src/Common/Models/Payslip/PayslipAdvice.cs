/*
 * Models payslip advice for one employee over a report period. Shifts, leaves and allowances are
 * each collections of grouped timesheets, and three computed subtotals add up the entry amounts
 * across all groups, rounded to two decimals.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GalbeRio.Common.Models.Payslip
{
    public class PayslipAdvice
    {
        public string CompanyName { get; set; }
        public string InvoiceLogoUrl { get; set; }
        public string EmployeeName { get; set; }
        public string ABN { get; set; }
        public int EmployeeId { get; set; }
        public string ReportStartDate { get; set; }
        public string ReportEndDate { get; set; }
        public ObservableCollection<GroupedTimesheet> Shifts { get; set; }
        public ObservableCollection<GroupedTimesheet> Leaves { get; set; }
        public ObservableCollection<GroupedTimesheet> Allowances { get; set; }

        public decimal? ShiftsSubTotal
        {
            get
            {
                // Sums Total within each group and then across groups. Sum over decimal? skips
                // nulls and gives 0 for an empty group, so .Value does not throw, but a null
                // Shifts or PayslipTimeSheets list does. Totals of 10.004 and 5 give 15.004, which
                // rounds to 15.00. Rounding goes half to even, so 2.345 becomes 2.34.
                return Math.Round(Shifts.Sum(s => s.PayslipTimeSheets.Sum(ts => ts.Total).Value), 2);
            }
        }

        public decimal? AllowancesSubTotal
        {
            get
            {
                // Runs the same computation over Allowances, using each entry's Total.
                return Math.Round(Allowances.Sum(s => s.PayslipTimeSheets.Sum(ts => ts.Total).Value), 2);
            }
        }

        public decimal? LeavesSubTotal
        {
            get
            {
                // Leaves add up LeaveTotal instead of Total, so an entry's Total is ignored here.
                return Math.Round(Leaves.Sum(s => s.PayslipTimeSheets.Sum(ts => ts.LeaveTotal).Value), 2);
            }
        }
    }

    public class GroupedTimesheet
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string TEBreakMinutes { get; set; }
        /// <summary>
        /// Maps the JSON field Timesheets to PayslipTimeSheets.
        /// </summary>
        [JsonProperty("Timesheets")]
        public List<PayslipTimeSheet> PayslipTimeSheets { get; set; }
    }

    public class PayslipTimeSheet
    {
        public string LocationName { get; set; }
        public string PayCategory { get; set; }
        public decimal? ComputeValue { get; set; }
        public decimal? Hours { get; set; }
        public decimal? LatestBaseRate { get; set; }
        public decimal? EmployeePayRate { get; set; }
        public decimal? EmployeeBaseRate { get; set; }
        public decimal? PayTemplateRate { get; set; }
        public string PSDStartTime { get; set; }
        public string PSDEndTime { get; set; }
        public bool IsShiftModified { get; set; }
        public string BreakTime { get; set; }
        public decimal? Total { get; set; }
        public decimal? LeaveTotal { get; set; }
    }
}
