/*
 * Background work contract: fetch company, employee, timesheet entry and leave type settings; load
 * active employees and a location's positions; start location listening; check for open time clock
 * entries; and register notifications per platform, each registration yielding a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;

namespace GalbeRio
{
    public interface IBackgroundTasks {
        Task<CompanyConfigModel> GetCompanyConfig(int employeeId, int companyId);
        Task<EmployeeClaim> GetEmployeeConfig();
        Task RetrieveActiveEmployees();
        Task RetrievePositionsByLocationId(int locationId);
        Task<List<TimesheetEntryType>> GetTimesheetEntryTypes();
        Task<List<TimesheetEntryType>> GetLeaveTypes();
        Task SaveUserNotificationRegistration();
        Task StartLocationListening();
        Task<bool> HaveOpenTimeClockEntries();
        Task<string> RegisterAndSubscribeIosNotification();

        Task<string> RegisterAndSubscribeAndroidNotification();
    }
}
