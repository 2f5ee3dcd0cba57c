/*
 * Carries one employee's leave entitlement: the allowance in both days and hours, optional refresh
 * and period dates, an average pay rate, average shift hours and the leave type. IsActive and the
 * dates may be absent.
 */
using System;

namespace GalbeRio.Client.Models.EmployeeLeave
{
    public class EmployeeLeave
    {
        public int Id { get; set; }
        public int EmployeeID { get; set; }
        public int CompanyLeaveSetupID { get; set; }
        public decimal AnnualLeaveDay { get; set; }
        public DateTime? LeaveRefreshDate { get; set; }
        public DateTime? LeavePeriodStart { get; set; }
        public DateTime? LeavePeriodEnd { get; set; }
        public bool? IsActive { get; set; }
        public int EmployeeLeaveSettingID { get; set; }
        public decimal AnnualLeaveHours { get; set; }
        public decimal AveragePayRate { get; set; }
        public LeaveTypeEnum LeaveType { get; set; }
        public decimal AverageShiftHours { get; set; }
    }
}
