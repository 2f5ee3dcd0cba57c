/*
 * Queries the patrol-site document list endpoint in two ways: a paged search over a site's active
 * documents, and a one-row probe that only asks whether any active off-site-viewable document
 * exists. Both build name/value pairs that carry the current user's employee and company ids from
 * UserDefaultsManager. Both pass those pairs to CustomSendAsync on the same endpoint, so they
 * differ only in the filters and limit they send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PatrolSiteDocumentService : BaseService, IPatrolSiteDocumentService
    {
        public async Task<List<PatrolSiteDocument>> GetPatrolSiteDocuments(string searchText, int patrolSiteId, bool isViewableOffSite, int? referenceId, string referenceName, int pageSize)
        {
            // When no reference is given, referenceId?.ToString() yields null, so the reference
            // pair is still present but carries no value; Limit carries the page size.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("SearchText", searchText),
                new KeyValuePair<string, string>("PatrolSiteId", patrolSiteId.ToString()),
                new KeyValuePair<string, string>("Limit", pageSize.ToString()),
                new KeyValuePair<string, string>("ReferencePatrolSiteDocumentId", referenceId?.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("IsActive", "true"),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };

            // The off-site filter is added only when true. Passing false leaves the pair out
            // entirely rather than sending "false", so the request then carries no off-site
            // condition at all.
            if (isViewableOffSite)
            {
                headers.Add(new KeyValuePair<string, string>("IsViewableOffSite", "true"));
            }

            return await CustomSendAsync<List<PatrolSiteDocument>>(EndpointName.SecondEndpoints.GetPatrolSiteDocumentsByPatrolSiteId, headers.ToArray());
        }

        public async Task<bool> HasPatrolSiteDocumentViewableOffSite(int patrolSiteId)
        {
            // Limit is fixed at 1 because only existence matters. Any() turns a returned list with
            // at least one row into true and an empty list into false.
            var headers = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("PatrolSiteId", patrolSiteId.ToString()),
                new KeyValuePair<string, string>("Limit", 1.ToString()),
                new KeyValuePair<string, string>("IsActive", "true"),
                new KeyValuePair<string, string>("IsViewableOffSite", "true"),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
            };

            return (await CustomSendAsync<List<PatrolSiteDocument>>(EndpointName.SecondEndpoints.GetPatrolSiteDocumentsByPatrolSiteId, headers)).Any();
        }
    }
}
