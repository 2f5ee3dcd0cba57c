/*
 * Boolean permission set for an employee, covering payroll, schedule, time clock, charges,
 * timesheets, invoice sheets, clocking staff in or out, patrol sites, HR details and viewing all
 * sites; every flag is false unless set.
 */
namespace GalbeRio.Common.Models
{
    public class EmployeeClaim
    {
        public bool CanViewPayroll { get; set; }
        public bool CanViewSchedule { get; set; }
        public bool CanViewTimeClock { get; set; }
        public bool IsPayrollManager { get; set; }
        public bool CanViewCharges { get; set; }
        public bool CanViewTimeSheets { get; set; }
        public bool CanViewInvoiceSheets { get; set; }
        public bool CanClockInOrOutStaff { get; set; }
        public bool AllowAccessPatrolSites { get; set; }
        public bool CanViewHrDetails { get; set; }
        public bool CanViewAllSite { get; set; }
    }
}
