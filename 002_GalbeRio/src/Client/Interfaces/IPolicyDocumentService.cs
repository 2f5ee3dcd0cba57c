/*
 * Declares asynchronous policy document calls for an employee within a company: a paged listing
 * with a total count, submitting an acknowledgement, counting and listing documents required
 * before a shift, listing shift documents, and counting unacknowledged documents. Several calls
 * take the caller's device time alongside the employee and company ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models.InitialRequest;

namespace GalbeRio.Client.Interfaces
{
    public interface IPolicyDocumentService
    {
        Task<PolicyDocumentsAndCount> GetPaginatedPolicyDocumentsWithCount(
            DateTime deviceTime,
            string policyDocumentType,
            string searchString,
            int employeeId,
            int companyId,
            int currentPage);

        Task<EmployeeAcknowledgedDocument> SubmitAgreement(EmployeeAcknowledgedDocument employeeAcknowledgement);
        /// <summary>
        /// Takes the same acknowledgement as SubmitAgreement, plus a multipart file sent with it.
        /// </summary>
        Task<EmployeeAcknowledgedDocument> SubmitAgreementwithSignature(EmployeeAcknowledgedDocument employeeAcknowledgement, MultipartRequestFile multipartRequestFile);

        /// <summary>
        /// Returns only a number; GetRequiredDocumentBeforeShift takes the same kinds of arguments
        /// and returns the documents themselves.
        /// </summary>
        Task<int> GetRequiredDocumentBeforeShiftCount(int employeeId, DateTime userDeviceTime, int siteId, int companyid);

        Task<List<EmployeePolicyDocument>> GetRequiredDocumentBeforeShift(int employeeId, DateTime userDeviceTime, int siteId, int companyId);

        Task<List<EmployeePolicyDocument>> GetShiftDocuments(int employeeId, int companyId);

        Task<PolicyDocumentCount> GetUnacknowledgeDocumentCount(int employeeId, int companyId, DateTime userDeviceTime);

        Task<Pagination<EmployeePolicyDocument>> GetConfirmedShiftDocuments(DateTime userDeviceTime, int employeeId, int companyId, int pageIndex);
    }
}
