/*
 * Fetches patrol-site data for the current user through two kinds of call. The detail, contact and
 * instruction calls fill ids into the endpoint's URL template. The two list calls send name/value
 * pairs to the paged patrol-site endpoint. Each call includes the current employee id from
 * UserDefaultsManager. The contact and instruction calls also take the company id from there
 * instead of from a parameter. The two list calls share one endpoint and differ in filtering by
 * search text or by customer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PatrolSiteService : BaseService, IPatrolSiteService
    {
        public async Task<PatrolSite> GetPatrolSiteDetails(int patrolSiteId, int companyId)
        {
            // The template is filled positionally: company id, then patrol site id, then employee
            // id. With company 7 and site 42, slot 0 gets "7", slot 1 gets "42" and slot 2 gets
            // the current employee id.
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPatrolSiteDetails);
            endpoint.URL = string.Format(endpoint.URL, companyId.ToString(), patrolSiteId.ToString(), UserDefaultsManager.CurrentUserEmployeeId);
            return await CustomSendAsync<PatrolSite>(endpoint);
        }

        public async Task<List<PatrolSite>> GetPatrolSites(string searchKey, int companyId, int? referenceId, string referenceName, int pageSize)
        {
            // Active sites are requested with IsActive "1" here, not the "true" used for
            // documents. ForEmployeeId repeats the current employee id as its own filter value,
            // and Limit carries the page size.
            var headers = new KeyValuePair<string, string>[] {
                  new KeyValuePair<string,string>("SearchText", searchKey),
                  new KeyValuePair<string,string>("CompanyId", companyId.ToString()),
                  new KeyValuePair<string,string>("ForEmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                  new KeyValuePair<string,string>("IsActive", "1"),
                  new KeyValuePair<string,string>("Limit", pageSize.ToString()),
                  new KeyValuePair<string,string>("ReferenceId", referenceId != null ? referenceId.ToString() : null), // for update selection
                  new KeyValuePair<string,string>("ReferenceName", referenceName),
                  new KeyValuePair<string,string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                  new KeyValuePair<string,string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString())
            };
            return await CustomSendAsync<List<PatrolSite>>(EndpointName.SecondEndpoints.GetPagedPatrolSites, headers);
        }

        public async Task<List<PatrolSite>> GetPatrolSitesByCustomerId(int customerId, int? referenceId, string referenceName, int pageSize)
        {
            // Uses the same paged endpoint as GetPatrolSites, but filters by customer id. It sends
            // no search text and no ForEmployeeId pair, so only the customer, activity, paging and
            // reference values narrow the list.
            var headers = new KeyValuePair<string, string>[]
            {
                  new KeyValuePair<string,string>("CustomerId", customerId.ToString()),
                  new KeyValuePair<string,string>("IsActive", "1"),
                  new KeyValuePair<string,string>("Limit", pageSize.ToString()),
                  new KeyValuePair<string,string>("ReferenceId", referenceId != null ? referenceId.ToString() : null), // for update selection only
                  new KeyValuePair<string,string>("ReferenceName", referenceName),
                  new KeyValuePair<string,string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                  new KeyValuePair<string,string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString())
            };

            return await CustomSendAsync<List<PatrolSite>>(EndpointName.SecondEndpoints.GetPagedPatrolSites, headers);
        }

        public async Task<List<PatrolSiteContact>> GetPatrolSiteContactList(int patrolSiteId)
        {
            // The company id comes from the signed-in user, not from a parameter, so this reads
            // contacts within the current user's company only.
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPatrolSiteContactList);
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), patrolSiteId.ToString(), UserDefaultsManager.CurrentUserEmployeeId);
            return await CustomSendAsync<List<PatrolSiteContact>>(endpoint);
        }

        public async Task<PatrolSiteInstruction> GetPatrolSiteInstruction(int patrolSiteId)
        {
            // The endpoint name mentions codes, but its response is read as a
            // PatrolSiteInstruction. The URL is filled in the same company, site, employee order
            // as the details call.
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPatrolSiteCodes);
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), patrolSiteId.ToString(), UserDefaultsManager.CurrentUserEmployeeId);
            return await CustomSendAsync<PatrolSiteInstruction>(endpoint);
        }
    }
}
