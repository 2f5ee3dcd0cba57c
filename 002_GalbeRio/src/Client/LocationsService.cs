/*
 * Fetches location lists for the signed-in user from the API. Each method builds query pairs from
 * its arguments or from UserDefaultsManager values such as role, employee id and company id. It
 * passes them with an endpoint name to the inherited CustomSendAsync, which returns the
 * deserialized result. Only the time-clock position call checks the status and deserializes the
 * JSON itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client
{
    public class LocationsService : BaseService, ILocationsService
    {

        public async Task<List<AssignedLocationModel>> GetLocationsForEmployee()
        {
            // The role is lower-cased before sending; a null CurrentUserRole would throw here
            // before any request is made.
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("role", UserDefaultsManager.CurrentUserRole.ToLower()),
            };
            return await CustomSendAsync<List<AssignedLocationModel>>(EndpointName.FirstEndpoints.GetLocationsForEmployee, urlDict);
        }

        public async Task<List<AssignedLocationModel>> GetAllLocations()
        {
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("role", UserDefaultsManager.CurrentUserRole.ToLower()),
            };
            return await CustomSendAsync<List<AssignedLocationModel>>(EndpointName.FirstEndpoints.GetAllLocations, urlDict);
        }

        //get timeclock locations for the employee
        public async Task<List<AssignedLocationModel>> GetMobileTimeClockLocations()
        {
            // Both ids come from the stored user and are sent in their decimal string form.
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };
            return await CustomSendAsync<List<AssignedLocationModel>>(EndpointName.FirstEndpoints.GetMobileTimeClockLocations, urlDict);
        }
        //get position line item for the particular position Id
        public async Task<PositionModel> GetMobileTimeClockPosition(int positionId)
        {
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("PositionId", positionId.ToString()),
            };
            // Uses the untyped overload so the status can be checked: a failed status gives null
            // rather than an attempt to deserialize an error body.
            var result = await CustomSendAsync(EndpointName.FirstEndpoints.GetMobileTimeClockPosition, urlDict);
            // .Result waits on the content read; the response itself has already been awaited
            // above.
            return !result.IsSuccessStatusCode ? null : JsonConvert.DeserializeObject<PositionModel>(result.Content.ReadAsStringAsync().Result);
        }

        public async Task<Pagination<AssignedLocationModel>> GetPaginatedLocations(int currentPage, string roleType)
        {
            // Pages use a fixed size of 15, and roleType is sent as given, unlike the lower-cased
            // role in the methods above.
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("currentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("role", roleType),
                new KeyValuePair<string, string>("pageSize", "15")
            };
            return await CustomSendAsync<Pagination<AssignedLocationModel>>(EndpointName.FirstEndpoints.GetPaginatedLocations, urlDict);
        }

        public async Task<Pagination<AssignedLocationModel>> GetPaginatedLocationsV2(int currentPage, string roleType)
        {
            // Builds the same query and calls the same endpoint as GetPaginatedLocations.
            var urlDict = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("currentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("role", roleType),
                new KeyValuePair<string, string>("pageSize", "15")
            };
            return await CustomSendAsync<Pagination<AssignedLocationModel>>(EndpointName.FirstEndpoints.GetPaginatedLocations, urlDict);
        }

        public async Task<List<Location>> GetManagedLocation(int companyId, int employeeid, int referenceId, string referenceName, string searchString) {
            // The only call here that goes to the second endpoint set. The page size comes from
            // Constants.PAGINATION_PAGE_SIZE, and referenceName and searchString are passed
            // unchanged, null included.
            var urlDict = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("companyid", companyId.ToString()),
                new KeyValuePair<string, string>("employeeid", employeeid.ToString()),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("searchText", searchString)
            };

            // ToArray turns the list into the array form the other calls pass.
            return await CustomSendAsync<List<Location>>(EndpointName.SecondEndpoints.GetManagedLocations, urlDict.ToArray());
        }
    }
}
