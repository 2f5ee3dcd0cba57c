/*
 * Fetches site positions and site position defaults from the server through the CustomSendAsync
 * helper inherited from BaseService. Both calls take the company id from UserDefaultsManager, so a
 * current user must be set before either runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
   public class SitePositionService : BaseService, ISitePositionService
    {
        /// <summary>
        /// The result comes straight from the generic CustomSendAsync overload, already typed as a
        /// list of SitePosition.
        /// </summary>
        public async Task<List<SitePosition>> GetSitePositions(int siteId , string searchKey, int? referenceId, string referenceName, int pageSize)
        {
            var endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPagedSitePosition);
            // The endpoint URL is a format template, and the site id fills its {0} placeholder
            // before the query pairs are sent.
            endPoint.URL = string.Format(endPoint.URL, siteId.ToString());


            // The null-conditional call makes ReferenceId carry a null value when no referenceId
            // is given, instead of a number.
            var keyValuePairs = new[] {
                new KeyValuePair<string, string>("Filter", searchKey),
                new KeyValuePair<string, string>("Limit", pageSize.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId?.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };

           return await CustomSendAsync<List<SitePosition>>(endPoint, keyValuePairs);
        }

        public async Task<GetSitePositionDefaultResponse> GetSitePositionDefaults(int? employeeId , int siteId , int sitePositionId , int customerId)
        {
          // The defaults request is posted as a body. employeeId may be null, but the company
          // always comes from the logged-in user.
          var request  = new GetSitePositionDefaultsRequest
            {
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                EmployeeId = employeeId,
                SiteId = siteId,
                SitePositionId = sitePositionId,
                CustomerId = customerId
            };
            return await CustomSendAsync<GetSitePositionDefaultResponse>(EndpointName.SecondEndpoints.GetSitePositionDefaults, bodyRequest: request);
        }
    }
}
