/*
 * Wraps the company-related HTTP calls for the client. Each method builds its query parameters,
 * either as string key/value pairs or as an anonymous object passed in the third argument, and
 * sends them through the inherited CustomSendAsync. Results come back in one of two ways: the
 * caller deserializes the raw HttpResponseMessage with Newtonsoft.Json, or the generic
 * CustomSendAsync<T> overload returns the typed object. Many calls read the current company or
 * employee id from UserDefaultsManager, so those values must be set before these methods run.
 * Failures are handled differently from method to method: some return null, one substitutes a
 * default, and one throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Client.Adapters;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class CompanyService : BaseService, ICompanyService
    {
        public async Task<List<EmployeeModel>> GetActiveEmployees()
        {
            // Casting null to MultipartFormDataContent decides which CustomSendAsync overload
            // receives the empty argument.
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetActiveEmployees, (MultipartFormDataContent)null);
            // The body is deserialized without checking the status code, and it is read by
            // blocking on .Result.
            var employees = JsonConvert.DeserializeObject<List<EmployeeModel>>(response.Content.ReadAsStringAsync().Result);

            // Drops records that share both EmployeeID and PersonID and keeps the first of each
            // group in first-seen order. For example, (1,10), (1,10), (1,11) become (1,10),
            // (1,11). A null deserialization result stays null.
            var result = employees?.GroupBy(e => new { e.EmployeeID, e.PersonID }).Select(g => g.FirstOrDefault()).ToList();
            return result;
        }

        public async Task<CompanyConfigModel> GetCompanyConfig(int employeeId, int companyId)
        {
            var queryParameters = new[]
            {
                new KeyValuePair<string,string>("employeeId",employeeId.ToString()),
                new KeyValuePair<string,string>("companyId",companyId.ToString()),
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetCompanyConfig, queryParameters);

            // Only an exact 200 is treated as success. A 204 or any other 2xx also falls through
            // to null.
            if ((int)response.StatusCode == 200)
                return JsonConvert.DeserializeObject<CompanyConfigModel>(response.Content.ReadAsStringAsync().Result);

            return null;
        }

        public async Task<CompanyConfigs> GetCompanyConfig(IEnumerable<string> types)
        {
            // Looks up the endpoint definition and then overwrites the URL on the returned object
            // with the formatted value. In the format, {0} is the current user's company id.
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetMultipleCompanyConfigs);

            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId);

            var queryParameters = new List<KeyValuePair<string, string>>();

            // Each type becomes its own repeated ConfigTypes pair, so ["A","B"] sends ConfigTypes
            // twice. An empty sequence sends no pairs, and a null sequence throws in ToList.
            types.ToList().ForEach(t =>
            {
                queryParameters.Add(new KeyValuePair<string, string>("ConfigTypes", t));
            });

            var response = await CustomSendAsync(endpoint, queryParameters.ToArray());

            // Same exact-200 rule as the other overloads: any other status returns null.
            if ((int)response.StatusCode == 200)
                return JsonConvert.DeserializeObject<CompanyConfigs>(response.Content.ReadAsStringAsync().Result);

            return null;
        }

        public async Task<CompanyConfig> GetCompanyConfig(string type)
        {
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetCompanyConfig);

            // The template gets the current company id as {0} and the requested type as {1}.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId, type);

            var response = await CustomSendAsync<CompanyConfig>(endpoint);

            // A null result is replaced with a placeholder that carries the requested type and an
            // empty value. Because of this, this overload never returns null to its callers.
            if (response == null)
                response = new CompanyConfig { Type = type, Value = string.Empty };

            return response;
        }

        public async Task<ManagerScheduleCompanyConfig> GetManagerScheduleCompanyConfig(int companyId, int customerId, DateTime startTime, DateTime endTime)
        {
            // Both bounds are serialized with the shared request date format, so the server must
            // parse that same format.
            var queryParameters = new[]
            {
                new KeyValuePair<string,string>("companyId",companyId.ToString()),
                new KeyValuePair<string,string>("customerId",customerId.ToString()),
                new KeyValuePair<string,string>("startTime", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string,string>("endTime", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };

            return await CustomSendAsync<ManagerScheduleCompanyConfig>(EndpointName.FirstEndpoints.GetManagerScheduleCompanyConfig, queryParameters);
        }

        public async Task<EmployeeClaim> GetEmployeeClaim()
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetEmployeeClaim);

            // Returns null on any status other than 200, including other success codes.
            if ((int)response.StatusCode == 200)
                return JsonConvert.DeserializeObject<EmployeeClaim>(response.Content.ReadAsStringAsync().Result);

            return null;
        }

        public async Task<List<CompanyLicenseDetail>> GetCompanyLicenseDetails()
        {
            // Scoped to the logged-in user's company rather than to a company id passed by the
            // caller.
            var queryParameters = new[]
            {
                new KeyValuePair<string,string>("companyId",UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetCompanyLicenseDetails, queryParameters);

            if ((int)response.StatusCode == 200)
                return JsonConvert.DeserializeObject<List<CompanyLicenseDetail>>(response.Content.ReadAsStringAsync().Result);

            return null;
        }

        public async Task<List<Subcontractor>> GetCompanyActiveSubcontractors()
        {
            var queryParameters = new[]
            {
                new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("showActiveOnly", true.ToString()),
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetCompanyActiveSubcontractors, queryParameters);

            // IsSuccessStatusCode accepts the whole 200–299 range, unlike the exact-200 checks
            // elsewhere in this class. The list is sorted by SubcontractorName before it is
            // returned.
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<List<Subcontractor>>(response.Content.ReadAsStringAsync().Result).OrderBy(s => s.SubcontractorName).ToList();

            // On failure, the response body text becomes the exception message, so callers must
            // catch it instead of checking for null.
            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public async Task<List<UserModel>> GetEmployeesByLocationId(int locationId)
        {
            var queryParameter = new[] {
                new KeyValuePair<string,string>("locationId", locationId.ToString()),
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetEmployeesByLocationId, queryParameter);

            // The raw body is handed to the adapter without a status check, so an error body
            // reaches MapToLocationEmployees as well.
            return LocationAdapter.MapToLocationEmployees(response.Content.ReadAsStringAsync().Result);

        }

        public async Task<List<UserModel>> GetEmployees()
        {
            // This key is capitalised as CompanyId, while other calls send companyId.
            var queryParameter = new[] {
                new KeyValuePair<string,string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetEmployees, queryParameter);

            return LocationAdapter.MapToLocationEmployees(response.Content.ReadAsStringAsync().Result);
        }

        public async Task<List<PositionModel>> GetPositionsByLocationIdAndEmployeeId(int locationId, int employeeId)
        {
            var queryParameter = new[] {
                new KeyValuePair<string,string>("locationId", locationId.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString())
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetPositionsByLocationIdAndEmployeeId, queryParameter);

            // As with the employee lookups, the response body is passed to the adapter regardless
            // of status.
            return LocationAdapter.MapToLocationPositions(response.Content.ReadAsStringAsync().Result);

        }

        public async Task<List<PositionModel>> GetPositionsByLocationId(int locationId)
        {
            var queryParameter = new[] {
                new KeyValuePair<string,string>("locationId", locationId.ToString())
            };

            // The generic overload deserializes directly to the position list, without an adapter
            // step.
            var response = await CustomSendAsync<List<PositionModel>>(EndpointName.FirstEndpoints.GetPositionsByLocationId, queryParameter);

            return response;
        }

        public async Task<Pagination<EmployeeModel>> GetStaffListByBatch(string searchText, int currentPage, int companyId)
        {
            // The page size is fixed at 25, and a null search text is sent as an empty string so
            // the key is always present.
            var queryParameter = new[] {
                new KeyValuePair<string, string>("currentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("searchText", searchText ?? string.Empty),
                new KeyValuePair<string, string>("pageSize", "25"),
                new KeyValuePair<string, string>("companyID", companyId.ToString())
            };

            return await CustomSendAsync<Pagination<EmployeeModel>>(EndpointName.FirstEndpoints.GetStaffListByBatch, queryParameter);
        }

        public async Task<PositionModel> GetPositionByPositionId(int positionId)
        {
            var queryParameter = new[] {
                new KeyValuePair<string, string>("positionID", positionId.ToString())
            };

            return await CustomSendAsync<PositionModel>(EndpointName.FirstEndpoints.GetPositionByPositionId, queryParameter);
        }

        public async Task<List<EmployeeRenewalDetail>> GetEmployeeRenewals(int companyId, string referenceName, int referenceId, string searchString)
        {
            // requesteddatetime uses the device's local time at the moment of the call. Direction
            // is always "next", and the limit comes from the shared page-size constant.
            var queryParameters = new[] {
                new KeyValuePair<string,string>("companyId", companyId.ToString()),
                new KeyValuePair<string,string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("requesteddatetime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string,string>("referenceName", referenceName),
                new KeyValuePair<string,string>("referenceId", referenceId.ToString()),
                new KeyValuePair<string,string>("direction", "next"),
                new KeyValuePair<string,string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string,string>("searchstring", searchString),
            };

            return await CustomSendAsync<List<EmployeeRenewalDetail>>(EndpointName.SecondEndpoints.GetEmployeeRenewals, queryParameters);
        }

        public async Task<List<EmployeeSecurityLicense>> GetSecurityLicenses(
            string searchString, 
            int companyId, 
            int? referenceEmployeeId, 
            int? referenceSecurityId, 
            string referenceEmployeeFirstName, 
            List<int> statusFilter)
        {

            // Calling ToString on a null int? yields an empty string, so a null
            // referenceEmployeeId or referenceSecurityId still sends its key with an empty value.
            var queryParameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>("searchString", searchString),
                new KeyValuePair<string,string>("companyId", companyId.ToString()),
                new KeyValuePair<string,string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("requestedDateTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("direction","next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("referenceFirstName", referenceEmployeeFirstName),
                new KeyValuePair<string, string>("referenceEmployeeId", referenceEmployeeId.ToString()),
                new KeyValuePair<string, string>("referenceSecurityId", referenceSecurityId.ToString()),
            };

            // Each status adds a repeated statusFilter pair; for example, [1,3] sends two pairs. A
            // null list throws in the foreach.
            foreach (var item in statusFilter)
            {
                queryParameters.Add(new KeyValuePair<string, string>("statusFilter", item.ToString()));
            }

            return await CustomSendAsync<List<EmployeeSecurityLicense>>(EndpointName.SecondEndpoints.GetEmployeeSecurityLicenses, queryParameters.ToArray());
        }

        public async Task<List<MobileGPSTrackingInfo>> GetDataLiveOperations(List<int> positionIds)
        {
            // Builds a 28-hour window centred on the current local time. A call at 12:00 asks for
            // 22:00 the previous day through 02:00 the next day.
            var startDate = DateTime.Now;
            var startTime = startDate.AddHours(-14);
            var endTime = startDate.AddHours(14);

            var queryParameter = new
            {
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                PositionIds = positionIds,
                StartTime = startTime,
                EndTime = endTime
            };

            // The anonymous object goes in the third argument with null query pairs, unlike the
            // key/value calls elsewhere.
            return await CustomSendAsync<List<MobileGPSTrackingInfo>>(EndpointName.FirstEndpoints.GetDataLiveOperations, null, queryParameter);
        }

        public async Task<EmployeePayCalendar> GetEmployeePayCalendar(int employeeId)
        {
            var endpoint = Endpoints.GetEndPoint(EndpointName.FirstEndpoints.GetEmployeePayCalendar);

            // The employee id fills placeholder {0} of the endpoint's URL template.
            endpoint.URL = string.Format(endpoint.URL, employeeId);

            return await CustomSendAsync<EmployeePayCalendar>(endpoint);
        }

        public async Task<List<PayPeriod>> GetPayPeriods()
        {
            // Sends no parameters, so the result depends only on what the endpoint itself
            // resolves.
            return await CustomSendAsync<List<PayPeriod>>(EndpointName.FirstEndpoints.GetPayPeriods);
        }

        public async Task<List<string>> GetPositionNotesAutoComplete(string searchParameter)
        {
            var queryParameters = new[] {
                new KeyValuePair<string,string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string,string>("searchParameter", searchParameter)
            };

            return await CustomSendAsync<List<string>>(EndpointName.FirstEndpoints.GetPositionNotesAutoComplete, queryParameters);
        }

        public async Task<bool> SavePositionNote(string positionNote)
        {
            // The property names positionNote and companyId become the field names the endpoint
            // receives.
            var queryParameters = new
            {
                positionNote,
                companyId = UserDefaultsManager.CurrentUserCompanyId
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.SavePositionNote, null, queryParameters);

            // Returns true only for an exact 200. Any other status, including other 2xx codes,
            // yields false.
            return (int)response.StatusCode == 200;

        }

        public async Task<Pagination<PositionModel>> GetCustomerSites(int currentPage)
        {
            // Uses the same fixed page size of 25 as the staff list, but filters by the current
            // employee id instead of a company id.
            var queryParameter = new[] {
                new KeyValuePair<string, string>("currentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("pageSize", "25"),
                new KeyValuePair<string, string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
            };

            return await CustomSendAsync<Pagination<PositionModel>>(EndpointName.FirstEndpoints.GetCustomerSites, queryParameter);
        }
    }
}
