/*
 * Fetches the leave record of one employee, passing the given id as the sole EmployeeId query
 * parameter and returning the typed result from the generic CustomSendAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.EmployeeLeave;

namespace GalbeRio.Client.Services
{
    public class EmployeeLeaveService : BaseService, IEmployeeLeaveService
    {
        public async Task<GalbeRio.Client.Models.EmployeeLeave.EmployeeLeave> GetEmployeeLeave(int employeeId)
        {
            // Unlike the document calls, the employee id comes from the caller rather than from
            // UserDefaultsManager.
            var queryParams = new[]
            {
                new KeyValuePair<string, string>("EmployeeId", employeeId.ToString()),
            };

            return await CustomSendAsync<GalbeRio.Client.Models.EmployeeLeave.EmployeeLeave>(endpointId: EndpointName.FirstEndpoints.GetEmployeeLeave,
                queryStringParameters: queryParams);
        }
    }
}
