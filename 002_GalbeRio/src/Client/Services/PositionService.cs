/*
 * Fetches positions and managed locations for an employee through the BaseService send helpers.
 * The two managed-location methods build their query from the current user's stored employee and
 * company ids plus a role. The two managed-position methods take those ids as arguments and add
 * paging, reference, filter and search fields. Every value is sent as a string key-value pair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
	public class PositionService : BaseService, IPositionService
	{
        public async Task<List<PositionModel>> RequestEmployeeManagedLocations(RoleType roleType)
        {
            // The role is sent as its numeric enum value, so a RoleType whose value is 2 goes as
            // "2".
            var requestParams = new[] { new KeyValuePair<string, string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()), new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                                        new KeyValuePair<string, string>("role", ((int)roleType).ToString())};

            return await CustomSendAsync<List<PositionModel>>(EndpointName.FirstEndpoints.RequestEmployeeManagedLocations, requestParams);
        }

        /// <summary>
        /// Builds the same query and calls the same endpoint as RequestEmployeeManagedLocations, so
        /// both return the same data for a given role.
        /// </summary>
        public async Task<List<PositionModel>> EmployeeManagedSites(RoleType roleType)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()), new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                                        new KeyValuePair<string, string>("role", ((int)roleType).ToString())};

            return await CustomSendAsync<List<PositionModel>>(EndpointName.FirstEndpoints.RequestEmployeeManagedLocations, requestParams);
        }

        public async Task<List<Position>> GetManagedPositions(int companyId, int employeeId, bool ShowManagedOnly, int? customerId, int referenceId,
                                               string referenceName, string searchText)
        {
            // A null customerId is sent as an empty string, because ToString on an int? with no
            // value returns "". Booleans go as "True" or "False", and isActive is always "True".
            // searchText must not be null, since ToString is called on it.
            List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("customerId", customerId.ToString()),
                new KeyValuePair<string, string>("isActive", true.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()), 
                new KeyValuePair<string, string>("limit", GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("referenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("referenceName", referenceName),
                new KeyValuePair<string, string>("showManagedOnly", ShowManagedOnly.ToString()),
                new KeyValuePair<string, string>("searchText", searchText.ToString())
            };

            return await CustomSendAsync<List<Position>>(EndpointName.SecondEndpoints.GetManagedPositions, requestParams.ToArray());
        }

        public async Task<List<PositionModel>> GetManagedPositionsWithDetail(int companyId, int employeeId, bool ShowManagedOnly, int? customerId, int referenceId,
                                               string referenceName, string searchText)
        {
            // Same fields and rules as GetManagedPositions, except that Limit, ReferenceId,
            // ReferenceName and ShowManagedOnly start with capitals here. The result is read as
            // PositionModel items from the detail endpoint.
            List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("customerId", customerId.ToString()),
                new KeyValuePair<string, string>("isActive", true.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("Limit", GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("ShowManagedOnly", ShowManagedOnly.ToString()),
                new KeyValuePair<string, string>("searchText", searchText.ToString())
            };

            return await CustomSendAsync<List<PositionModel>>(EndpointName.SecondEndpoints.GetManagedPositionsWithDetail, requestParams.ToArray());
        }
    }
}
