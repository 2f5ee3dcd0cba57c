/*
 * Fetches compliance renewal data for an employee from the server through the BaseService send
 * helpers. GetComplianceRenewalList lets the typed helper deserialize the result. GetRenewalTypes
 * takes the raw response, checks its status itself and deserializes the body with Json.NET. Both
 * send the employee id as a query parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class ComplianceRenewalService : BaseService, Interfaces.IComplianceRenewalService
    {
        public async Task<ComplianceRenewalContext> GetComplianceRenewalList(int employeeId)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("employeeId", employeeId.ToString()) };

            return await CustomSendAsync<ComplianceRenewalContext>(EndpointName.FirstEndpoints.GetComplianceRenewalList, requestParams);
        }

        public async Task<List<ComplianceRenewalType>> GetRenewalTypes(int employeeId)
        {
            // The company id comes from the current user's stored defaults, not from the caller,
            // so only employeeId varies per call.
            var requestParams = new[] { new KeyValuePair<string, string>("employeeId", employeeId.ToString()), new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()) };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetRenewalTypes, requestParams);

            // Any non-success status is turned into a generic exception, so callers never get a
            // list back from a failed call.
            if (!response.IsSuccessStatusCode)
            {
                throw new System.Exception("Internal server error");
            }

            return JsonConvert.DeserializeObject<List<ComplianceRenewalType>>(response.Content.ReadAsStringAsync().Result);
        }
    }
}
