/*
 * Declares the asynchronous contract for company-level lookups: employees, positions, company
 * configuration, security licences, renewals, live GPS tracking data, pay calendars and periods,
 * customer sites and subcontractors. Every member returns a Task, so callers await each result.
 * Most lookups return a plain List<T>. The staff-list and customer-site lookups instead take a
 * page number and return Pagination<T> from the APIVersion1 client namespace.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Models;
using System.Threading.Tasks;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Client.Interfaces
{
    public interface ICompanyService
    {
        Task<List<UserModel>> GetEmployeesByLocationId(int locationId);
        Task<List<PositionModel>> GetPositionsByLocationIdAndEmployeeId(int locationId, int employeeId);
        /// <summary>
        /// GetCompanyConfig is overloaded, and the argument types decide the result shape: a single
        /// string gives CompanyConfig, an employee id with a company id gives CompanyConfigModel,
        /// and a sequence of strings gives CompanyConfigs.
        /// </summary>
        Task<CompanyConfig> GetCompanyConfig(string type);
        Task<CompanyConfigModel> GetCompanyConfig(int employeeId,int companyId);
        Task<CompanyConfigs> GetCompanyConfig(IEnumerable<string> types);

        Task<ManagerScheduleCompanyConfig> GetManagerScheduleCompanyConfig(int companyId, int customerId, DateTime startTime, DateTime endTime);
        Task<List<EmployeeModel>> GetActiveEmployees();
        Task<EmployeeClaim> GetEmployeeClaim();



        /// <summary>
        /// Search text, page number and company id go into one paged request, and the result is a
        /// Pagination wrapper rather than a plain list.
        /// </summary>
        Task<Pagination<EmployeeModel>> GetStaffListByBatch(string searchText, int currentPage, int companyID);

        Task<List<PositionModel>> GetPositionsByLocationId(int locationId);

        Task<PositionModel> GetPositionByPositionId(int positionID);

        /// <summary>
        /// referenceEmployeeId and referenceSecurityId are nullable, so callers may pass null for
        /// them, while statusFilter is a list of int values.
        /// </summary>
        Task<List<EmployeeSecurityLicense>> GetSecurityLicenses(string searchString, int companyId, int? referenceEmployeeId, int? referenceSecurityId, string referenceEmployeeFirstName, List<int> statusFilter);

        Task<List<EmployeeRenewalDetail>> GetEmployeeRenewals(int companyId, string referenceName, int referenceId, string searchString);

        Task<List<MobileGPSTrackingInfo>> GetDataLiveOperations(List<int> positionId);
        Task<EmployeePayCalendar> GetEmployeePayCalendar(int employeeID);

        /// <summary>
        /// Method to get List of Pay Period
        /// </summary>
        Task<List<PayPeriod>> GetPayPeriods();

        Task<List<string>> GetPositionNotesAutoComplete(string searchParameter);

        Task<bool> SavePositionNote(string searchParameter);

        Task<Pagination<PositionModel>> GetCustomerSites(int currentPage);

        Task<List<UserModel>> GetEmployees();

        Task<List<CompanyLicenseDetail>> GetCompanyLicenseDetails();

        /// <summary>
        /// Gets all the Active Subcontractors registered to your Company
        /// </summary>
        Task<List<Subcontractor>> GetCompanyActiveSubcontractors(); 


    }
}
