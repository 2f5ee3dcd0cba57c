/*
 * Declares the asynchronous contract for compliance and incident report forms: saving and updating
 * a Compliance, reading templates with their questions and options, fetching a PDF as a Stream,
 * listing submitted reports and updating status. Question and option lookups come in two families
 * with matching parameter shapes, one keyed by a compliance id and one by a form template id. Most
 * submitted-report listings take a page index and return Pagination<ComplianceSubmitted>.
 * GetSubmittedReportsBySite returns an EmpClockStatusAndSites instead, and
 * GetAdminManagerCompanyReports returns a plain list.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using System.Collections.Generic;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Client.Interfaces
{
    public interface IIncidentReportFormService
    {
        /// <summary>
        /// Unlike SaveReport, UpdateReport takes an extra isCustomer flag.
        /// </summary>
        Task<Compliance> UpdateReport(Compliance compliance, bool isCustomer);
        Task<Compliance> SaveReport(Compliance compliance);
        /// <summary>
        /// Returns a bool for one location, position and employee within a start and end date.
        /// </summary>
        Task<bool> HasDrafReport(int locationId, int positionId, int employeeId,DateTime startDate,DateTime endDate);

        Task<List<Option>> GetOptions(int complianceID, int complianceQuestionId, bool isTopOptions);
        Task<List<Common.Models.ComplianceForm.Location>> GetCheckpointOptions(int positionId);
        Task <Question> GetNumberTypeDetails(int complianceID,int complianceQuestionId);
        Task<Question> GetQuestionDetails(int complianceId, int complianceQuestionID, bool hasAnswerToFetch);
        Task<Compliance> GetComplianceTemplate(int formTemplateId);
        Task<System.IO.Stream> GetCompliancePDF(int complianceId);
        Task<Question> GetTemplateQuestionDetails(int formTemplateId, int formTemplateQuestionId);
        Task<Question> GetTemplateNumberTypeDetails(int formtemplateId, int complianceQuestionID);
        Task<List<Option>> GetTemplateOptions(int formtemplateId, int complianceQuestionId, bool isTopOptions);
        Task<Pagination<ComplianceSubmitted>> GetSubmittedtReports(int pageIndex, string searchString);
        /// <summary>
        /// GetTemplates is overloaded. This form filters by a nullable position id, two bool flags,
        /// search text and a reference name and id. The other form requires a company id.
        /// </summary>
        Task<List<ComplianceTemplate>> GetTemplates(int? positionId, bool isGhTemplateOnly, string searchString, bool excludeDigitalOccurenceLog, string referenceName,int? referenceId);

        Task<List<ComplianceTemplate>> GetPatrolSiteTemplates(int patrolSiteId, string searchString, string referenceName, int? referenceId);
        Task<Pagination<ComplianceSubmitted>> GetSubmittedReportsBySiteNoTimeClock(int siteID,int pageIndex);

        Task<Compliance> GetComplianceSubmittedTemplate(int complianceid, int companyId);

        Task<Pagination<ComplianceSubmitted>> GetComplianceByPosition(int positionId, DateTime dateCreated, int pageIndex);
        Task<EmpClockStatusAndSites> GetSubmittedReportsBySite(DateTime dateCreated, int pageIndex);
        Task<IncidentReportConfig> GetIncidentReportConfig(int companyId);

        /// <summary>
        /// Only employeeId, companyId and isApproved are required. Every other filter is either a
        /// nullable value or a string.
        /// </summary>
        Task<List<ComplianceSubmitted>> GetAdminManagerCompanyReports(int employeeId,
                                                     int companyId,
                                                     bool isApproved,
                                                     DateTime? referenceDateCreated,
                                                     int? referenceId,
                                                     DateTime? startDate,
                                                     DateTime? endDate,
                                                     int? siteId,
                                                     int? patrolsiteId,
                                                     int? customerId,
                                                     int? complianceFormTemplateId,
                                                     int? creatorEmployeeId,
                                                     string searchText);

        Task<Boolean> GetIsActionRequired(int complianceId, int companyId);
        /// <summary>
        /// isApproved and isShowToCustomer are both nullable bools, so a call can supply either,
        /// both or neither.
        /// </summary>
        Task<ComplianceSubmitted> UpdateStatus(int complianceId, int companyId, bool? isApproved, bool? isShowToCustomer);
        Task<List<ComplianceTemplate>> GetTemplates(int companyId,
                                         int? referenceId,
                                         String referenceName,
                                         String searchText);
        /// <summary>
        /// Takes an activeTime DateTime along with the company and compliance ids, and returns
        /// EmployeeModel options.
        /// </summary>
        Task<List<EmployeeModel>> GetClockedEmployeeOptions(int companyId, DateTime activeTime, int complianceId);
    }
}
