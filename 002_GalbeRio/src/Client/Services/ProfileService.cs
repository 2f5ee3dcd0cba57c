/*
 * Fetches an employee's renewal data and security licenses from the remote API, each through one
 * typed CustomSendAsync call with query parameters. The renewal call also sends the signed-in
 * user's company id.
 */
namespace GalbeRio.Client.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using GalbeRio.Client.Helpers;
    using GalbeRio.Common.Models;
    using GalbeRio.Common.Models.Renewal;



    public class ProfileService : BaseService
    {
        public async Task<EmployeeRenewalsViewModelDto> GetRenewals(int employeeId)
        {
            // The employeeId comes from the caller, but companyId always comes from the current
            // user's settings, so both must refer to the same company.
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", GalbeRio.Helpers.UserDefaultsManager.CurrentUserCompanyId.ToString())
            };

            var response = await CustomSendAsync<EmployeeRenewalsViewModelDto>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetRenewals, parameters);
            return response;
        }

        public async Task<List<SecurityLicense>> GetLicense(int employeeId)
        {
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString())
            };

            // Only the employee id is sent here, and the typed reply is returned unchanged.
            var response = await CustomSendAsync<List<SecurityLicense>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetLicense, parameters);
            return response;
        }
    }
}
