/*
 * Defines a payslip advice request by employee ids, pay calendar and date range, and a pay period
 * that appears in selection lists under its start date.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.Payslip
{
    public class PayslipAdviceRequest
    {
        public List<int> EmployeeIds { get; set; }
        public int PayCalendarId { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
    }

    public class PayPeriodCycle : BaseSelectionModel
    {
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }

        public override string SelectionListDisplayText
        {
            get
            {
                // Formatted with the shared day-month-year pattern; PeriodEnd is not shown.
                return PeriodStart.ToString(Common.Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT);
            }
        }

        public int PayCalendarId { get; set; }
    }
}
