/*
 * Declares site location calls: reading one location by id, paging the locations of a position,
 * and adding or updating a location's NFC data; the add and update calls return a SiteLocation.
 */
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface ISiteLocationService
    {
        Task<SiteLocation> RequestSiteLocationDetail(int siteLocationId);
        Task<Pagination<SiteLocation>> GetPaginatedSiteLocations(int positionId, int pageIndex);
        Task<SiteLocation> UpdateSiteLocationNFC(SiteLocation siteLocation);
        Task<SiteLocation> AddSiteLocationNFC(SiteLocation siteLocation);

    }
}
