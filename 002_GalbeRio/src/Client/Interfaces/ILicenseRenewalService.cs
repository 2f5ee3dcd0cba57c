/*
 * Declares two awaited submissions that return a bool: an employee renewal request and a security
 * licence request. Each takes a list of attachments to add and one attachment to delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.Client.Interfaces
{
    public interface ILicenseRenewalService
    {
        Task<bool> SubmitEmployeeRenewalRequest(Common.Models.Renewal.EmployeeRenewal employeeRenewal, List<ComplianceRenewalAttachment> renewalLocalAndRemoteAttachments, Attachment attachmentToBeDeleted, int RenewalID);

        Task<bool> SubmitLicenseRequest(SecurityLicense employeeRenewal, List<ComplianceRenewalAttachment> addedFile, Attachment attachmentToBeDeleted);
    }

}
