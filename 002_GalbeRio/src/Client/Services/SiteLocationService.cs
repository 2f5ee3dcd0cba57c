/*
 * Reads and edits site locations through the BaseService send helpers. The read methods send ids
 * and paging values as query parameters. The two NFC methods stamp the current user as creator,
 * fill ids into the endpoint's URL template with string.Format, and send the site location as the
 * payload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using APIVersion1 = GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class SiteLocationService : BaseService, Interfaces.ISiteLocationService
    {
        public async Task<SiteLocation> RequestSiteLocationDetail(int siteLocationId)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("siteLocationId", siteLocationId.ToString()) };
            
            return await CustomSendAsync<SiteLocation>(EndpointName.FirstEndpoints.RequestSiteLocationDetail, requestParams);
        }

        public async Task<APIVersion1.Pagination<SiteLocation>> GetPaginatedSiteLocations(int positionId, int pageIndex)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("positionId", positionId.ToString()),
                                        new KeyValuePair<string, string>("pageIndex", pageIndex.ToString()),
                                        new KeyValuePair<string, string>("pageSize", GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE.ToString()) };

            return await CustomSendAsync<APIVersion1.Pagination<SiteLocation>>(EndpointName.FirstEndpoints.GetPaginatedSiteLocations, requestParams);
        }

        public async Task<SiteLocation> UpdateSiteLocationNFC(SiteLocation siteLocation)
        {
            // This changes the caller's object before it is sent, so CreatedById stays set on it
            // afterwards.
            siteLocation.CreatedById = UserDefaultsManager.CurrentUserEmployeeId;
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.UpdateSiteLocationNfc);
            // Placeholders are filled in order: {0} company id, {1} site location id, {2} employee
            // id. With company 7, site 42 and employee 15, they become 7, 42 and 15.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), siteLocation.Id.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());

            return await CustomSendAsync<SiteLocation>(endpoint, null, siteLocation);
        }

        public async Task<SiteLocation> AddSiteLocationNFC(SiteLocation siteLocation)
        {
            siteLocation.CreatedById = UserDefaultsManager.CurrentUserEmployeeId;
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.AddSiteLocationNfc);
            // This template takes only two values: {0} company id and {1} employee id.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());

            return await CustomSendAsync<SiteLocation>(endpoint, null, siteLocation);
        }
    }
}
