/*
 * Declares site position lookups for a site, filtered by search key and an optional reference,
 * plus default values for a position, optionally scoped to an employee.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface ISitePositionService
    {
        Task<List<SitePosition>> GetSitePositions(int siteId, string searchKey, int? referenceId, string referenceName, int pageSize);
        Task<GetSitePositionDefaultResponse> GetSitePositionDefaults(int? employeeId, int siteId, int sitePositionId, int customerId);

    }
}
