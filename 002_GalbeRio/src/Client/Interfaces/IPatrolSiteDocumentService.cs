/*
 * Declares a filtered document listing for one patrol site, with paging arguments, and a bool
 * check keyed by that site's id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models.PolicyDocument;

namespace GalbeRio.Client.Interfaces
{
    public interface IPatrolSiteDocumentService
    {
        Task<List<PatrolSiteDocument>> GetPatrolSiteDocuments(string searchText, int patrolSiteId, bool isViewableOffSite, int? referenceId, string referenceName, int pageSize);
        Task<bool> HasPatrolSiteDocumentViewableOffSite(int patrolSiteId);
    }
}
