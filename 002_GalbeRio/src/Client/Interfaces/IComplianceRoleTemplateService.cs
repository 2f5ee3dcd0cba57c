/*
 * Declares one paged lookup in which the caller passes a page number and receives
 * ComplianceRoleTemplate items in a Pagination wrapper.
 */
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Models.ComplianceRoleTemplate;
using System.Threading.Tasks;

namespace GalbeRio.Client.Interfaces
{
    public interface IComplianceRoleTemplateService
    {
        Task<Pagination<ComplianceRoleTemplate>> GetComplianceRoleTemplates(int currentPage);
    }
}
