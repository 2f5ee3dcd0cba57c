/*
 * Declares position lookups: locations managed for a role type, and managed positions for a
 * company and employee, filtered by optional customer, reference and search text, returned plain
 * or with detail.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public interface IPositionService
    {
        Task<List<PositionModel>> RequestEmployeeManagedLocations(RoleType roleType);

        Task<List<Position>> GetManagedPositions(int companyId, int employeeId, bool ShowManagerOnly, int? CustomerId, int referenceId, string referenceName, string searchText);

        Task<List<PositionModel>> GetManagedPositionsWithDetail(int companyId, int employeeId, bool ShowManagedOnly, int? customerId, int referenceId, string referenceName, string searchText);
    }
}
