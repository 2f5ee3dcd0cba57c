/*
 * Client-side wrapper for the incident report (compliance form) web endpoints, built on
 * BaseService and its CustomSendAsync. Most methods follow one pattern: build name/value pairs,
 * pick an endpoint, await CustomSendAsync and return the deserialized result. Endpoints from
 * EndpointName.FirstEndpoints are passed directly. Endpoints from SecondEndpoints are fetched with
 * Endpoints.GetEndPoint and have their URL placeholders filled by string.Format before sending.
 * SaveReport and UpdateReport instead post a multipart body: ProvideMultiPartComplianceData walks
 * the questions through CheckMultiPartAnswers, CheckMultiPartNumberAnswersAsync and CheckAnswer to
 * collect file parts, and the whole compliance object travels beside them as JSON. The current
 * user's employee and company ids are read from UserDefaultsManager on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    /// <summary>
    /// Holds no fields of its own, so each call depends only on its arguments and on the values
    /// UserDefaultsManager holds at that moment.
    /// </summary>
    public class IncidentReportFormService : BaseService, IIncidentReportFormService
    {
        /// <summary>
        /// Fetches number-type details for one question of a filled-in compliance form. Both ids
        /// are sent as plain decimal strings.
        /// </summary>
        public async Task<Question> GetNumberTypeDetails(
            int complianceID,
            int complianceQuestionId
        )
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("complianceId", complianceID.ToString()),
                new KeyValuePair<string,string>("complianceQuestionId",complianceQuestionId.ToString()),
            };

            var response = await CustomSendAsync<Question>(EndpointName.FirstEndpoints.GetNumberTypeDetails, parameters);

            return response;
        }




        /// <summary>
        /// Fetches the answer options for one question. bool.ToString sends isTopOptions as "True"
        /// or "False", with a capital letter.
        /// </summary>
        public async Task<List<Option>> GetOptions(
            int complianceID,
            int complianceQuestionId,
            bool isTopOptions
            )
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("complianceId", complianceID.ToString()),
                new KeyValuePair<string,string>("complianceQuestionId",complianceQuestionId.ToString()),
                new KeyValuePair<string,string>("isTopOptions",isTopOptions.ToString())
            };

            var getOptionTask = await CustomSendAsync<List<Option>>(EndpointName.FirstEndpoints.GetOptions, parameters);

            return getOptionTask;
        }

        /// <summary>
        /// Fetches the checkpoint locations for a position, sending only positionId.
        /// </summary>
        public async Task<List<Common.Models.ComplianceForm.Location>> GetCheckpointOptions(int positionId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("positionId", positionId.ToString())
            };

            var getOptionTask = await CustomSendAsync<List<Common.Models.ComplianceForm.Location>>(EndpointName.FirstEndpoints.GetCheckpointOptions, parameters);

            return getOptionTask;
        }

        /// <summary>
        /// Fetches one question of a compliance form. hasAnswerToFetch is forwarded as "True" or
        /// "False"; the server decides what that flag changes.
        /// </summary>
        public async Task<Question> GetQuestionDetails(
            int complianceId,
            int complianceQuestionId,
            bool hasAnswerToFetch
        )
        {
            KeyValuePair<string, string>[] parameters = new[] {
                 new KeyValuePair<string,string>("complianceId", complianceId.ToString()),
                new KeyValuePair<string,string>("complianceQuestionId",complianceQuestionId.ToString()),
                new KeyValuePair<string,string>("hasAnswerToFetch",hasAnswerToFetch.ToString())

            };

            var question = await CustomSendAsync<Question>(EndpointName.FirstEndpoints.GetQuestionDetails, parameters);


            return question;
        }





        /// <summary>
        /// Same request shape as GetQuestionDetails, but keyed by form template and template
        /// question instead of a compliance. No answer flag is sent.
        /// </summary>
        public async Task<Question> GetTemplateQuestionDetails(int formTemplateId, int formTemplateQuestionId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                 new KeyValuePair<string,string>("formTemplateId", formTemplateId.ToString()),
                new KeyValuePair<string,string>("formTemplateQuestionId",formTemplateQuestionId.ToString())

            };

            var question = await CustomSendAsync<Question>(EndpointName.FirstEndpoints.GetTemplateQuestionDetails, parameters);

            return question;
        }

        /// <summary>
        /// Sends an edited report. It sets IsCustomer, trims three date fields to whole seconds,
        /// then posts every photo or signature file plus the JSON-serialized compliance as one
        /// multipart body. The caller's compliance object is changed in place, so those new values
        /// stay on it after the call.
        /// </summary>
        public async Task<Compliance> UpdateReport(
            Compliance compliance,
            bool isCustomer
        )
        {
            compliance.IsCustomer = isCustomer;

            // Rebuilding the DateTime from its parts drops everything below a second and leaves
            // the Kind Unspecified. For example, 14:05:09.873 becomes 14:05:09. A null stays null.
            // ModifiedDate and DateCreated on the next two lines get the same treatment.
            compliance.SubmittedDate = compliance.SubmittedDate.HasValue ? new DateTime(compliance.SubmittedDate.Value.Year, compliance.SubmittedDate.Value.Month, compliance.SubmittedDate.Value.Day, compliance.SubmittedDate.Value.Hour, compliance.SubmittedDate.Value.Minute, compliance.SubmittedDate.Value.Second) : (DateTime?)null;
            compliance.ModifiedDate = compliance.ModifiedDate.HasValue ? new DateTime(compliance.ModifiedDate.Value.Year, compliance.ModifiedDate.Value.Month, compliance.ModifiedDate.Value.Day, compliance.ModifiedDate.Value.Hour, compliance.ModifiedDate.Value.Minute, compliance.ModifiedDate.Value.Second) : (DateTime?)null;
            compliance.DateCreated = compliance.DateCreated.HasValue ? new DateTime(compliance.DateCreated.Value.Year, compliance.DateCreated.Value.Month, compliance.DateCreated.Value.Day, compliance.DateCreated.Value.Hour, compliance.DateCreated.Value.Minute, compliance.DateCreated.Value.Second) : (DateTime?)null;

            // Only the media type is set again; any boundary parameter that
            // MultipartFormDataContent already put on the Content-Type header stays in place.
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Headers.ContentType.MediaType = "multipart/form-data";

            // The file list is fully built, including the recursive walk over sub-questions,
            // before the first part is added.
            foreach (var multipartData in await ProvideMultiPartComplianceData(compliance))
            {
                System.Net.Http.ByteArrayContent imageContent = new ByteArrayContent(multipartData.ImageByteArray);
                imageContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(multipartData.HeaderTypeValue);

                // Every file shares the form field name "AddedFiles" and is told apart by its file
                // name, which is the question id, an underscore and the answer's Description. For
                // example, question 42 with Description "Photo" gives "42_Photo".
                content.Add(imageContent, "AddedFiles", multipartData.Id + "_" + multipartData.Type);
            }

            // Serialization happens after the date trimming above, so the JSON carries
            // whole-second values and the IsCustomer just set.
            var jsonContent = new StringContent(
                JsonConvert.SerializeObject(compliance),
                Encoding.UTF8,
                "application/json");

            // The JSON part is added after all file parts, so it is the last section of the body,
            // under the name "compliance".
            content.Add(jsonContent, "compliance");

            // The server wraps the saved compliance in GeneralResult; only its Result is handed
            // back to the caller.
            var result = await CustomSendAsync<GeneralResult<Compliance>>(EndpointName.FirstEndpoints.UpdateReport, content);

            return result.Result;
        }





        /// <summary>
        /// Creates a new report. It follows the same multipart path as UpdateReport, with these
        /// differences: EmployeeId is stamped from the current user, a LocationID of 0 becomes
        /// null, only SubmittedDate and DateCreated are trimmed, and IsCustomer and ModifiedDate
        /// are left as given.
        /// </summary>
        public async Task<Compliance> SaveReport(Compliance compliance)
        {
            compliance.EmployeeId = UserDefaultsManager.CurrentUserEmployeeId;
            // A LocationID of 0 is sent as null. Any other value, including one that is already
            // null, is kept.
            compliance.LocationID = compliance.LocationID == 0 ? (int?)null : compliance.LocationID;

            // Same trimming to whole seconds as in UpdateReport, with the Unspecified kind stated
            // explicitly. For example, 09:30:15.250 is sent as 09:30:15.
            compliance.SubmittedDate = compliance.SubmittedDate == null ? (DateTime?)null : new DateTime(compliance.SubmittedDate.Value.Year, compliance.SubmittedDate.Value.Month, compliance.SubmittedDate.Value.Day, compliance.SubmittedDate.Value.Hour, compliance.SubmittedDate.Value.Minute, compliance.SubmittedDate.Value.Second, DateTimeKind.Unspecified);
            compliance.DateCreated = compliance.DateCreated == null ? (DateTime?)null : new DateTime(
                compliance.DateCreated.Value.Year,
                compliance.DateCreated.Value.Month,
                compliance.DateCreated.Value.Day,
                compliance.DateCreated.Value.Hour,
                compliance.DateCreated.Value.Minute,
                compliance.DateCreated.Value.Second,
                DateTimeKind.Unspecified
            );

            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Headers.ContentType.MediaType = "multipart/form-data";

            // The multipart files are collected from the already-adjusted compliance; the date
            // changes above do not affect which files are found.
            var multiPartDataList = await ProvideMultiPartComplianceData(compliance);

            foreach (var multipartData in multiPartDataList)
            {
                ByteArrayContent imageContent = new ByteArrayContent(multipartData.ImageByteArray);
                imageContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(multipartData.HeaderTypeValue);

                // The file part name follows the same question id, underscore, Description pattern
                // as in UpdateReport.
                content.Add(imageContent, "AddedFiles", multipartData.Id + "_" + multipartData.Type);
            }

            var jsonContent = new StringContent(
                JsonConvert.SerializeObject(compliance),
                Encoding.UTF8,
                "application/json");

            content.Add(jsonContent, "compliance");

            // Same wrapped result as UpdateReport, but sent to the SaveReport endpoint.
            var result = await CustomSendAsync<GeneralResult<Compliance>>(EndpointName.FirstEndpoints.SaveReport, content);

            return result.Result;
        }

        /// <summary>
        /// Fetches an empty compliance built from a form template, keyed only by formTemplateId.
        /// </summary>
        public async Task<Compliance> GetComplianceTemplate(int formTemplateId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                 new KeyValuePair<string,string>("formTemplateId", formTemplateId.ToString())
            };

            var template = await CustomSendAsync<Compliance>(EndpointName.FirstEndpoints.GetComplianceTemplate, parameters);

            return template;
        }

        /// <summary>
        /// Lists incident report templates for the current user's company, a page at a time.
        /// positionId and referenceId are nullable ints, and Nullable.ToString gives an empty
        /// string when they hold no value, so SiteId and ReferenceId are then sent empty.
        /// ShowInactive is always "False" and IsFilteredBySiteSettings is always "True".
        /// </summary>
        public async Task<List<ComplianceTemplate>> GetTemplates(
            int? positionId,
            bool isGhTemplateOnly,
            string searchString,
            bool excludeDigitalOccurenceLog,
            string referenceName,
            int? referenceId
        )
        {
            // A Dictionary rejects duplicate keys, so each name appears once. ToArray later turns
            // the pairs into the array that CustomSendAsync takes.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                {"companyId",UserDefaultsManager.CurrentUserCompanyId.ToString()},
                {"SearchText",searchString},
                {"ShowInactive",false.ToString()},
                {"employeeId",UserDefaultsManager.CurrentUserEmployeeId.ToString()},
                {"excludeDigitalOccurenceLog",excludeDigitalOccurenceLog.ToString()},
                {"SiteId",positionId.ToString()},
                {"limit",Constants.PAGINATION_PAGE_SIZE.ToString()},
                {"IsGhTemplateOnly",isGhTemplateOnly.ToString()},
                {"ReferenceName",referenceName},
                {"ReferenceId",referenceId.ToString()},
                {"IsFilteredBySiteSettings",Boolean.TrueString}

            };

            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetIncidentReportManagedTemplates);

            // The {0} placeholder in the endpoint URL receives the current user's company id,
            // which is also sent as the companyId parameter.
            endpoint.URL = string.Format(endpoint.URL, (UserDefaultsManager.CurrentUserCompanyId.ToString()).ToString());

            var templates = await CustomSendAsync<List<ComplianceTemplate>>(endpoint, parameters.ToArray());

            return templates;
        }

        /// <summary>
        /// Uses the same endpoint as the first GetTemplates overload but filters by PatrolSiteId
        /// instead of SiteId. excludeDigitalOccurenceLog is fixed at "True" and IsGhTemplateOnly at
        /// "False". The search text goes under the key "searchString" rather than "SearchText".
        /// </summary>
        public async Task<List<ComplianceTemplate>> GetPatrolSiteTemplates(int patrolSiteId, string searchString, string referenceName, int? referenceId)
        {


            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("companyId",UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string,string>("searchString",searchString),
                new KeyValuePair<string,string>("ShowInactive",false.ToString()),
                new KeyValuePair<string,string>("employeeId",UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("excludeDigitalOccurenceLog",true.ToString()),
                new KeyValuePair<string,string>("IsGhTemplateOnly",false.ToString()),
                new KeyValuePair<string,string>("PatrolSiteId",patrolSiteId.ToString()),
                new KeyValuePair<string,string>("limit",Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string,string>("IsFilteredBySiteSettings",Boolean.TrueString),
                new KeyValuePair<string,string>("ReferenceName",referenceName),
                new KeyValuePair<string,string>("ReferenceId",referenceId.ToString()),
            };

            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetIncidentReportManagedTemplates);

            // As in GetTemplates, {0} in the URL gets the current user's company id.
            endpoint.URL = string.Format(endpoint.URL, (UserDefaultsManager.CurrentUserCompanyId.ToString()).ToString());

            var templates = await CustomSendAsync<List<ComplianceTemplate>>(endpoint, parameters);

            return templates;
        }

        /// <summary>
        /// Downloads a report as a PDF. It uses the non-generic CustomSendAsync, which returns the
        /// HTTP response itself, and hands back the body as a stream that the caller must read and
        /// dispose.
        /// </summary>
        public async Task<System.IO.Stream> GetCompliancePDF(int complianceId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("companyId",UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string,string>("complianceId", complianceId.ToString())
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetCompliancePdf, parameters);

            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Template counterpart of GetNumberTypeDetails, keyed by template id and template question
        /// id.
        /// </summary>
        public async Task<Question> GetTemplateNumberTypeDetails(int formTemplateId, int formTemplateQuestionId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("formTemplateId", formTemplateId.ToString()),
                new KeyValuePair<string,string>("formTemplateQuestionId",formTemplateQuestionId.ToString()),
            };

            var response = await CustomSendAsync<Question>(EndpointName.FirstEndpoints.GetTemplateNumberTypeDetails, parameters);

            return response;
        }

        /// <summary>
        /// Template counterpart of GetOptions. The first key is spelled "formtemplateId" with a
        /// lower-case t, and the server receives it exactly as written.
        /// </summary>
        public async Task<List<Option>> GetTemplateOptions(int formtemplateId, int formTemplateQuestionId, bool isTopOptions)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("formtemplateId", formtemplateId.ToString()),
                new KeyValuePair<string,string>("formTemplateQuestionId",formTemplateQuestionId.ToString()),
                new KeyValuePair<string,string>("isTopOptions",isTopOptions.ToString())
            };

            var getOptionTask = await CustomSendAsync<List<Option>>(EndpointName.FirstEndpoints.GetTemplateOptions, parameters);

            return getOptionTask;
        }

        /// <summary>
        /// Fetches one page of the current user's submitted reports for a site. Paging is by index,
        /// with the page size fixed by Constants.PAGINATION_PAGE_SIZE.
        /// </summary>
        public async Task<Pagination<ComplianceSubmitted>> GetSubmittedReportsBySiteNoTimeClock(int siteID, int pageIndex)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("siteId",siteID.ToString()),
                new KeyValuePair<string,string>("pageIndex",pageIndex.ToString()),
                new KeyValuePair<string,string>("pageSize",Constants.PAGINATION_PAGE_SIZE.ToString()),
            };

            var response = await CustomSendAsync<Pagination<ComplianceSubmitted>>(EndpointName.FirstEndpoints.GetSubmittedReportsBySiteNoTimeClock, parameters);

            return response;
        }

        /// <summary>
        /// Fetches one page of the current user's submitted reports, optionally narrowed by
        /// searchString.
        /// </summary>
        public async Task<Pagination<ComplianceSubmitted>> GetSubmittedtReports(int pageIndex, string searchString)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("pageSize",Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string,string>("pageIndex",pageIndex.ToString()),
                new KeyValuePair<string,string>("searchString",searchString),
            };

            var response = await CustomSendAsync<Pagination<ComplianceSubmitted>>(EndpointName.FirstEndpoints.GetSubmittedtReports, parameters);

            return response;
        }

        /// <summary>
        /// Loads a submitted compliance for one company. Unlike most methods, the company id comes
        /// from the caller rather than from the current user.
        /// </summary>
        public async Task<Compliance> GetComplianceSubmittedTemplate(int complianceid, int companyId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("complianceId", complianceid.ToString()),
                new KeyValuePair<string,string>("companyId",companyId.ToString())
            };

            var response = await CustomSendAsync<Compliance>(EndpointName.FirstEndpoints.GetComplianceSubmittedTemplate, parameters);

            return response;
        }

        /// <summary>
        /// Pages through reports for a position. dateCreated is formatted with
        /// DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT but without a culture argument, so the
        /// current culture supplies the separators and any month names.
        /// </summary>
        public async Task<Pagination<ComplianceSubmitted>> GetComplianceByPosition(int positionId, DateTime dateCreated, int pageIndex)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("positionId", positionId.ToString()),
                new KeyValuePair<string,string>("pageSize",Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string,string>("pageIndex",pageIndex.ToString()),
                new KeyValuePair<string,string>("dateCreated",dateCreated.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),

            };

            var response = await CustomSendAsync<Pagination<ComplianceSubmitted>>(EndpointName.FirstEndpoints.GetComplianceByPosition, parameters);

            return response;
        }

        /// <summary>
        /// Same paging and date formatting as GetComplianceByPosition, but for the current user,
        /// and the result type is EmpClockStatusAndSites instead of a Pagination.
        /// </summary>
        public async Task<EmpClockStatusAndSites> GetSubmittedReportsBySite(DateTime dateCreated, int pageIndex)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string,string>("pageSize",Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string,string>("pageIndex",pageIndex.ToString()),
                new KeyValuePair<string,string>("dateCreated",dateCreated.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            var response = await CustomSendAsync<EmpClockStatusAndSites>(EndpointName.FirstEndpoints.GetSubmittedReportsBySite, parameters);

            return response;
        }

        /// <summary>
        /// Fetches the incident report settings for the given company.
        /// </summary>
        public async Task<IncidentReportConfig> GetIncidentReportConfig(int companyId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("companyId", companyId.ToString())
            };

            var response = await CustomSendAsync<IncidentReportConfig>(EndpointName.FirstEndpoints.GetIncidentReportConfig, parameters);

            return response;
        }

        /// <summary>
        /// Asks the server whether a draft exists for a location, position and employee between two
        /// dates. Both dates use the culture-dependent format described for
        /// GetComplianceByPosition.
        /// </summary>
        public async Task<Boolean> HasDrafReport(int locationId, int positionId, int employeeId, DateTime startDate, DateTime endDate)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("locationId", locationId.ToString()),
                new KeyValuePair<string,string>("positionId", positionId.ToString()),
                new KeyValuePair<string,string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string,string>("startDate", startDate.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string,string>("endDate", endDate.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            var response = await CustomSendAsync<Boolean>(EndpointName.FirstEndpoints.HasDraftReport, parameters);

            return response;
        }

        /// <summary>
        /// Pages through company reports for admins and managers using a cursor instead of a page
        /// index. The caller passes back the ReferenceDateTime and ReferenceId of the last item
        /// seen, and "direction" is always "next". Nullable dates are formatted with
        /// PRECISE_DATE_TIME_REQUEST_FORMAT under the invariant culture, or sent as an empty string
        /// when absent. Nullable ids are sent as an empty string when they have no value.
        /// </summary>
        public async Task<List<ComplianceSubmitted>> GetAdminManagerCompanyReports(
            int employeeId,
            int companyId,
            bool isApproved,
            DateTime? referenceDateCreated,
            int? referenceId,
            DateTime? startDate,
            DateTime? endDate,
            int? siteId,
            int? patrolsiteId,
            int? customerId,
            int? ComplianceFormTemplateId,
            int? CreatorEmployeeId,
            string searchText
        )
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string,string>("companyId",companyId.ToString()),
                new KeyValuePair<string,string>("isApproved",isApproved.ToString()),
                new KeyValuePair<string,string>("patrolsiteId",patrolsiteId.ToString()),
                new KeyValuePair<string,string>("startDate",startDate?.ToString(Constants.PRECISE_DATE_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty),
                new KeyValuePair<string,string>("endDate",endDate?.ToString(Constants.PRECISE_DATE_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty),
                new KeyValuePair<string,string>("siteId",siteId.ToString()),
                new KeyValuePair<string,string>("customerId",customerId.ToString()),
                new KeyValuePair<string,string>("ComplianceFormTemplateId",ComplianceFormTemplateId.ToString()),
                new KeyValuePair<string,string>("CreatorEmployeeId",CreatorEmployeeId.ToString()),
                new KeyValuePair<string,string>("searchText",searchText),
                new KeyValuePair<string,string>("ReferenceDateTime",referenceDateCreated?.ToString(Constants.PRECISE_DATE_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty),
                new KeyValuePair<string,string>("ReferenceId",referenceId.ToString()),
                new KeyValuePair<string,string>("direction","next"),
                new KeyValuePair<string,string>("limit",Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            var endpoint = GalbeRio.Client.BaseHttpClient
                .Endpoints
                .GetEndPoint (EndpointName.SecondEndpoints.GetPageManagedIncidentReports);

            // {0} in the URL is the companyId argument, not the current user's company.
            endpoint.URL = string.Format(endpoint.URL, companyId.ToString());

            var reports = await CustomSendAsync<List<ComplianceSubmitted>>(endpoint, parameters);

            return reports;
        }

        /// <summary>
        /// Asks whether a report needs action. The company id fills {0} in the URL and the
        /// compliance id fills {1}; the compliance id is also sent again as a parameter.
        /// </summary>
        public async Task<Boolean> GetIsActionRequired(int complianceId, int companyId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string> ("complianceId", complianceId.ToString()),
            };

            var endpoint = GalbeRio.Client.BaseHttpClient
                .Endpoints
                .GetEndPoint (EndpointName.SecondEndpoints.GetActionRequiredStatus);

            endpoint.URL = string.Format(endpoint.URL, companyId.ToString(), complianceId.ToString());

            var response = await CustomSendAsync<Boolean>(endpoint, parameters);

            return response;
        }

        /// <summary>
        /// Changes the approval and customer-visibility flags of a report. Both flags are nullable,
        /// so a caller can leave either one null. The current user is recorded as EmployeeId. The
        /// ReportStatus goes to CustomSendAsync as a separate body argument next to the parameters.
        /// </summary>
        public async Task<ComplianceSubmitted> UpdateStatus(
            int complianceId,
            int companyId,
            bool? isApproved,
            bool? isShowToCustomer
        )
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string,string> ("incidentreportid", complianceId.ToString()),
                new KeyValuePair<string,string> ("CompanyId", companyId.ToString())
            };

            ReportStatus status = new ReportStatus
            {
                IsApproved = isApproved,
                IsVisibleToCustomer = isShowToCustomer,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId
            };

            var endpoint = GalbeRio.Client.BaseHttpClient
                .Endpoints
                .GetEndPoint (EndpointName.SecondEndpoints.UpdateIncidentReportStatus);

            // {0} in the URL is the company id and {1} is the compliance id, the same order as in
            // GetIsActionRequired.
            endpoint.URL = string.Format(endpoint.URL, companyId.ToString(), complianceId.ToString());

            var result = await CustomSendAsync<ComplianceSubmitted>(endpoint, parameters, status);

            return result;
        }

        /// <summary>
        /// Overload that takes the company id and searches the general template endpoint. An empty
        /// referenceId is sent as an empty string. The List is turned into an array only because
        /// CustomSendAsync takes one.
        /// </summary>
        public async Task<List<ComplianceTemplate>> GetTemplates(int companyId, int? referenceId, string referenceName, string searchText)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("Limit", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("searchText", searchText)
            };

            var endpoint = GalbeRio.Client.BaseHttpClient
                .Endpoints
                .GetEndPoint (EndpointName.SecondEndpoints.GetIncidentReportTemplates);

            endpoint.URL = string.Format(endpoint.URL, companyId.ToString());

            var templates = await CustomSendAsync<List<ComplianceTemplate>>(endpoint, parameters.ToArray());

            return templates;
        }

        /// <summary>
        /// Lists the employees who were clocked in at activeTime for a report. The time uses the
        /// culture-dependent request format, and {0} in the URL is the company id.
        /// </summary>
        public async Task<List<GalbeRio.Common.Models.EmployeeModel>> GetClockedEmployeeOptions(int companyId, DateTime activeTime, int complianceId)
        {
            KeyValuePair<string, string>[] parameters = new[] {
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("activeTime", activeTime.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("complianceId", complianceId.ToString())
            };

            var endpoint = GalbeRio.Client.BaseHttpClient
                .Endpoints
                .GetEndPoint (EndpointName.SecondEndpoints.GetClockedEmployees);

            endpoint.URL = string.Format(endpoint.URL, companyId.ToString());

            var response = await CustomSendAsync<List<GalbeRio.Common.Models.EmployeeModel>>(endpoint, parameters);

            return response;
        }


        /// <summary>
        /// Gathers every file the report must upload. Top-level questions are kept only if they are
        /// photo, signature, multiple-choice or single-choice. Choice questions are included so
        /// their sub-questions get walked; CheckAnswer itself only yields files for photo or
        /// signature. Files from number-type sets are then appended from all questions, unfiltered,
        /// so they always come after the others in the list.
        /// </summary>
        async Task<List<MultipartRequestFile>> ProvideMultiPartComplianceData(Compliance compliance)
        {
            var validatedMultiPartQuestions = compliance.Questions
                .Where(
                q => q.ComplianceAnswerTypeID == AnswerControl.Photo_Documents
                    || q.ComplianceAnswerTypeID == AnswerControl.Signature
                    || q.ComplianceAnswerTypeID == AnswerControl.MultipleChoice
                    || q.ComplianceAnswerTypeID == AnswerControl.SingleChoice
                )
                .ToList();

            var multipartRequestFiles = await CheckMultiPartAnswers(validatedMultiPartQuestions);

            multipartRequestFiles.AddRange(CheckMultiPartNumberAnswersAsync(compliance.Questions));

            return multipartRequestFiles;
        }



        /// <summary>
        /// Runs synchronously despite its name. It flattens each question's NumberTypeSetAnswers:
        /// every element is cast to List&lt;Question&gt;, and each question inside is passed to
        /// CheckAnswer. Enumerable.Cast throws InvalidCastException if an element is not a
        /// List&lt;Question&gt;. Only that one level is read; sub-questions of the flattened
        /// questions are not walked.
        /// </summary>
        List<MultipartRequestFile> CheckMultiPartNumberAnswersAsync(List<Question> validNumberMultiPartQuestions)
        {
            List<MultipartRequestFile> multiparts = new List<MultipartRequestFile>();

            var nestedNumberTypeSetQuestions =
                from mainQuestion in validNumberMultiPartQuestions
                from numberTypeSetQuestions in mainQuestion.NumberTypeSetAnswers.Cast<List<Question>>()
                from question in numberTypeSetQuestions
                select question;

            foreach (var question in nestedNumberTypeSetQuestions)
            {
                multiparts.AddRange(CheckAnswer(question));
            }

            return multiparts;
        }

        /// <summary>
        /// Depth-first walk: the files of each question come first, then those of its nested
        /// sub-questions, in answer order. The recursion goes one level down only for answers whose
        /// SubQuestions list directly contains a photo or signature question. For example, a
        /// single-choice answer with sub-questions [Text, Photo] is entered and yields only the
        /// Photo files, while an answer whose only sub-question is a choice question is not entered
        /// at all.
        /// </summary>
        async Task<List<MultipartRequestFile>> CheckMultiPartAnswers(List<Question> validInitialMultiPartQuestion)
        {

            List<MultipartRequestFile> multiparts = new List<MultipartRequestFile>();

            foreach (Question question in validInitialMultiPartQuestion)
            {
                multiparts.AddRange(CheckAnswer(question));

                // CheckAnswer has already handled this question, so a null Answers list only means
                // there is nothing to look into for sub-questions.
                if (question.Answers == null)
                {
                    continue;
                }

                List<List<Question>> validSubMultiPartQuestions = question.Answers
                    .Where(
                        a =>
                        a.SubQuestions != null
                            && a.SubQuestions.Where(
                                aSub => aSub.ComplianceAnswerTypeID == AnswerControl.Photo_Documents
                                    || aSub.ComplianceAnswerTypeID == AnswerControl.Signature
                                ).ToList().Count > 0
                    )
                    .Select(answer => answer.SubQuestions)
                    .ToList();


                // The whole SubQuestions list is passed down, not only its photo or signature
                // entries; CheckAnswer filters the rest on the next level.
                foreach (List<Question> questionList in validSubMultiPartQuestions)
                {
                    multiparts.AddRange(await CheckMultiPartAnswers(questionList));
                }


            }

            return multiparts;
        }

        /// <summary>
        /// Turns one photo or signature question into file parts, one per answer that has both a
        /// non-empty ComplianceQuestionValue and a byte array. Every part carries the question id.
        /// The file type is pdf when Description equals ACTIONSHEETVIEW_PHOTO_OPTION_FILE and jpeg
        /// otherwise. For example, a signature question with three answers, one of them missing its
        /// bytes, gives two parts.
        /// </summary>
        List<MultipartRequestFile> CheckAnswer(Question question)
        {
            if ((question.ComplianceAnswerTypeID == AnswerControl.Photo_Documents || question.ComplianceAnswerTypeID == AnswerControl.Signature) && question.Answers != null)
            {
                return question.Answers
                    .Where(a => !string.IsNullOrEmpty(a.ComplianceQuestionValue) && a.StreamByteArray != null)
                    .Select
                        (
                            a => new MultipartRequestFile
                            {
                                Id = question.ComplianceQuestionID.ToString(),
                                ImageByteArray = a.StreamByteArray,
                                FileName = a.FileName,
                                CompleteFilePath = a.ComplianceQuestionValue,
                                MultiPartFileType = a.Description == Constants.ACTIONSHEETVIEW_PHOTO_OPTION_FILE ? MultipartFileType.pdf : MultipartFileType.jpeg,
                                Type = a.Description
                            }
                        )
                    .ToList();

            }

            // Other answer types, and questions with null Answers, return an empty list rather
            // than null, so the callers' AddRange calls need no check.
            return new List<MultipartRequestFile>();
        }
    }
}
