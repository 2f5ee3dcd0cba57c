/*
 * Declares patrol site reads: details by site and company id, and site lists by search key or by
 * customer id, each with a nullable reference id, a reference name and a page size. Also declares
 * a site's contact list and instruction.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IPatrolSiteService
    {
        Task<PatrolSite> GetPatrolSiteDetails(int patrolSiteId, int companyId);
        Task<List<PatrolSite>> GetPatrolSites(string searchKey, int companyId, int? referenceId, string referenceName, int pageSize);
        Task<List<PatrolSite>> GetPatrolSitesByCustomerId(int customerId, int? referenceId, string referenceName, int pageSize);
        Task<List<PatrolSiteContact>> GetPatrolSiteContactList(int patrolSiteId);
        Task<PatrolSiteInstruction> GetPatrolSiteInstruction(int patrolSiteId);
        
    }
}
