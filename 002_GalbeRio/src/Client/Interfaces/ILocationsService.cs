/*
 * Declares asynchronous location lookups returning AssignedLocationModel lists, a paged variant
 * taking a page number and role type, a single mobile time-clock position, and managed Location
 * records filtered by company, employee, reference and search string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface ILocationsService
    {
        Task<List<AssignedLocationModel>> GetLocationsForEmployee();

        Task<List<AssignedLocationModel>> GetAllLocations();

        Task<List<AssignedLocationModel>> GetMobileTimeClockLocations();

        Task<PositionModel> GetMobileTimeClockPosition(int positionId);

        Task<Pagination<AssignedLocationModel>> GetPaginatedLocations(int currentPage, string roleType);
        Task<List<Location>> GetManagedLocation(int companyId,int employeeid,int referenceid,string referenceName, string searchString);
    }
}
