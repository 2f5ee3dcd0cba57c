/*
 * Client calls for the policy documents an employee must read and acknowledge: paged lists and
 * counts, documents required before a shift, and submitting an acknowledgement with or without a
 * signature image. Every method builds its request and passes it, with an endpoint from
 * EndpointName.FirstEndpoints, to the inherited CustomSendAsync. Query calls send name/value
 * pairs, formatting device times with DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT and paging with
 * PAGINATION_PAGE_SIZE. Submissions send the acknowledgement object as a body or inside a
 * multipart form. Most lookups pin isActive to true.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.InitialRequest;
using GalbeRio.Common.Models.PolicyDocument;

namespace GalbeRio.Client.Services
{
    public class PolicyDocumentService : BaseService, IPolicyDocumentService
    {
        /// <summary>
        /// Paging is split between caller and constants: currentPage goes out unchanged as
        /// pageIndex, while the page size always comes from PAGINATION_PAGE_SIZE and cannot be
        /// chosen by callers.
        /// </summary>
        public async Task<PolicyDocumentsAndCount> GetPaginatedPolicyDocumentsWithCount(DateTime deviceTime, string policyDocumentType, string searchString, int employeeId, int companyId, int currentPage)
        {
            // true.ToString() produces "True", so isActive is always sent capitalised.
            // documentType and searchString are passed through unchanged.
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("isActive", true.ToString()),
                new KeyValuePair<string, string>("pageSize", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("pageIndex", currentPage.ToString()),
                new KeyValuePair<string, string>("documentType", policyDocumentType),
                new KeyValuePair<string, string>("userDeviceTime", deviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("searchString", searchString)
            };
            return await CustomSendAsync<PolicyDocumentsAndCount>(EndpointName.FirstEndpoints.GetPaginatedPolicyDocumentsWithCount, request);
        }

        /// <summary>
        /// Sends the acknowledgement object as the request body with no signature. The signed
        /// variant below uses a multipart form instead.
        /// </summary>
        public async Task<EmployeeAcknowledgedDocument> SubmitAgreement(EmployeeAcknowledgedDocument employeeAcknowledgement)
        {
            return await CustomSendAsync<EmployeeAcknowledgedDocument>(EndpointName.FirstEndpoints.SubmitAgreement, bodyRequest: employeeAcknowledgement);
        }

        public async Task<EmployeeAcknowledgedDocument> SubmitAgreementwithSignature(EmployeeAcknowledgedDocument employeeAcknowledgement, MultipartRequestFile multipartRequestFile = null)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            // MultipartFormDataContent creates its own Content-Type with a boundary parameter;
            // only the media type is replaced here, so the boundary is kept.
            content.Headers.ContentType.MediaType = "multipart/form-data";
            // The image part is optional. Without a file, the form carries only the
            // acknowledgement JSON part.
            if(multipartRequestFile != null)
            {
                var imageContent = new ByteArrayContent(multipartRequestFile.ImageByteArray);
                imageContent.Headers.ContentType = new MediaTypeHeaderValue(multipartRequestFile.HeaderTypeValue);
                // The part is named AddedFiles and takes its bytes, content type and file name
                // from multipartRequestFile.
                content.Add(imageContent, "AddedFiles", multipartRequestFile.FileName);
            }
            // The acknowledgement is serialised with Newtonsoft's default settings and added,
            // after any image part, as a UTF-8 application/json part named acknowledgement.
            var acknowledgmentContent = new StringContent(JsonConvert.SerializeObject(employeeAcknowledgement), Encoding.UTF8, "application/json");
            content.Add(acknowledgmentContent, "acknowledgement");
            return await CustomSendAsync<EmployeeAcknowledgedDocument>(EndpointName.FirstEndpoints.SubmitAgreementWithSignature, content);
        }

        public async Task<int> GetRequiredDocumentBeforeShiftCount(int employeeId, DateTime userDeviceTime, int siteId, int companyId)
        {
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("userDeviceTime", userDeviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("isActive", true.ToString()),
                new KeyValuePair<string, string>("siteId", siteId.ToString())
            };
            // The count arrives wrapped in RequiredDocumentBeforeShift, and the method unwraps it
            // so callers receive only RequiredDocumentCount.
            var result = await CustomSendAsync<RequiredDocumentBeforeShift>(EndpointName.FirstEndpoints.GetRequiredDocumentBeforeShiftCount, request);
            return result.RequiredDocumentCount;
        }

        /// <summary>
        /// Same filters as the count above, with the device time in the same request format.
        /// </summary>
        public async Task<List<EmployeePolicyDocument>> GetRequiredDocumentBeforeShift(int employeeId, DateTime userDeviceTime, int siteId, int companyId)
        {
           var request = new KeyValuePair<string, string>[] {
               new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
               new KeyValuePair<string, string>("userDeviceTime", userDeviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
               new KeyValuePair<string, string>("companyId", companyId.ToString()),
               new KeyValuePair<string, string>("isActive", true.ToString()),
               new KeyValuePair<string, string>("siteId", siteId.ToString())
           };
           return await CustomSendAsync<List<EmployeePolicyDocument>>(EndpointName.FirstEndpoints.GetRequiredDocumentBeforeShift, request);
        }

        /// <summary>
        /// No device time and no paging: the request carries only employee, company and the active
        /// filter.
        /// </summary>
        public async Task<List<EmployeePolicyDocument>> GetShiftDocuments(int employeeId, int companyId)
        {
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("isActive", true.ToString())
            };
            return await CustomSendAsync<List<EmployeePolicyDocument>>(EndpointName.FirstEndpoints.GetShiftDocuments, request);
        }

        /// <summary>
        /// Unlike GetRequiredDocumentBeforeShiftCount, this returns the count object whole rather
        /// than unwrapping a number.
        /// </summary>
        public async Task<PolicyDocumentCount> GetUnacknowledgeDocumentCount(int employeeId, int companyId, DateTime userDeviceTime)
        {
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("userDeviceTime", userDeviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("isActive", true.ToString())
            };
            return await CustomSendAsync<PolicyDocumentCount>(EndpointName.FirstEndpoints.GetUnacknowledgedDocumentCount, request);
        }

        /// <summary>
        /// Unlike the other lookups, this sends no isActive pair. pageIndex and the fixed
        /// PAGINATION_PAGE_SIZE select the page, and the response keeps its Pagination wrapper.
        /// </summary>
        public async Task<Pagination<EmployeePolicyDocument>> GetConfirmedShiftDocuments(DateTime userDeviceTime, int employeeId, int companyId, int pageIndex)
        {
            var request = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("userDeviceTime", userDeviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("pageSize", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("pageIndex", pageIndex.ToString())
            };
            return await CustomSendAsync<Pagination<EmployeePolicyDocument>>(EndpointName.FirstEndpoints.GetConfirmedShiftDocument, request);
        }
    }
}
