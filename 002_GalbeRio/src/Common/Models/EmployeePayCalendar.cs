/*
 * Extends the employee model with extra identifiers, a PIN, a role type and pay-calendar settings:
 * period name, calendar start date, period length in days and whether the period is fixed.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class EmployeePayCalendar : EmployeeModel
    {
        public int? QuickBloxID { get; set; }
        public string PIN { get; set; }
        public string RoleType { get; set; }
        public Guid? PayrollID { get; set; }
        public Guid? PayCalendarPayrollID { get; set; }
        public string PayPeriodName { get; set; }
        public DateTime? PayCalendarStartDate { get; set; }
        public int? PayPeriodDays { get; set; }
        public bool? IsFixed { get; set; }
    }
}
