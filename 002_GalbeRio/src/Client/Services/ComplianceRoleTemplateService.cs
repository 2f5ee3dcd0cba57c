/*
 * Requests one page of compliance role templates for the signed-in user's company, building the
 * query string here and letting the generic CustomSendAsync return the typed Pagination result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.ComplianceRoleTemplate;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class ComplianceRoleTemplateService : BaseService, IComplianceRoleTemplateService
    {
        public async Task<Pagination<ComplianceRoleTemplate>> GetComplianceRoleTemplates(int currentPage)
        {
            // Only the page number comes from the caller; the company id is read from
            // UserDefaultsManager and the page size is always the shared PAGINATION_PAGE_SIZE
            // constant.
            var queryParams = new[]
            {
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("CurrentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("PageSize", GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            return await this.CustomSendAsync<Pagination<ComplianceRoleTemplate>>(
                endpointId: EndpointName.FirstEndpoints.GetComplianceRoleTemplates, queryStringParameters: queryParams);
        }
    }
}
