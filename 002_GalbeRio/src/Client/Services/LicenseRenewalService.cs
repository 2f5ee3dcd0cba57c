/*
 * Submits an employee's renewal or security licence update to the server as one multipart form
 * request. Each submit method fills a DTO from its argument and from the current user's stored
 * ids, then walks the attachment list. Local files are added as stream parts through
 * ProvideLocalAttachment, and remote ones are appended to the DTO's attachment list by the
 * matching Provide...RemoteAttachment helper. Only after that loop is the DTO serialized to JSON
 * and added as a named part. The method returns whether the response status was a success.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.Client.Services
{
    public class LicenseRenewalService : BaseService, Interfaces.ILicenseRenewalService
    {
        /// <summary>
        /// addedFile may mix local and remote attachments; an empty list sends only the JSON part.
        /// employeeRenewal.Date must have a value, because .Value throws InvalidOperationException
        /// when it is null.
        /// </summary>
        public async Task<bool> SubmitEmployeeRenewalRequest(EmployeeRenewal employeeRenewal, List<ComplianceRenewalAttachment> addedFile, Attachment attachmentToBeDeleted, int renewalID)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Headers.ContentType.MediaType = "multipart/form-data";

            // EmployeeID and ModifiedByID are both the current user, so the submitter is recorded
            // as the modifier.
            var employeeRenewalProcessSubmitDTO = new EmployeeRenewalProcessSubmitDTO
            {
                EmployeeID = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyID = UserDefaultsManager.CurrentUserCompanyId,
                RenewalID = renewalID,
                ReferenceNumber = employeeRenewal.ReferenceNumber,
                ExpiryDate = employeeRenewal.Date.Value,
                ModifiedByID = UserDefaultsManager.CurrentUserEmployeeId,
                EmployeeRenewalID = employeeRenewal.EmployeeRenewalID,
                EmployeeRenewalProcessAttachment = new List<EmployeeRenewalProcessAttachment>()
            };

            foreach (var renewalAttachment in addedFile)
            {
                if (renewalAttachment.IsLocalFile)
                {
                    ProvideLocalAttachment(content, renewalAttachment.LocalFile);
                }
                else
                {
                    ProvideEmployeeRenewalRemoteAttachment(employeeRenewalProcessSubmitDTO, renewalAttachment.RemoteAttachment);
                }
            }

            // Serialization must come after the loop, because remote attachments are added to the
            // DTO inside it; serializing earlier would leave them out of the JSON.
            var serializedRegularInformation = JsonConvert.SerializeObject(employeeRenewalProcessSubmitDTO);
            var regularInformationRequestContent = new StringContent(serializedRegularInformation, Encoding.UTF8, "application/json");

            // The JSON travels as a form part named submitRenewal alongside the AddedFiles parts,
            // not as the whole request body.
            content.Add(regularInformationRequestContent, "submitRenewal");

            return (await CustomSendAsync(EndpointName.FirstEndpoints.SubmitEmployeeRenewalRequest, content)).IsSuccessStatusCode;
        }

        /// <summary>
        /// securityLicense.DueDateDateTime must have a value for the same reason. The rest mirrors
        /// SubmitEmployeeRenewalRequest, using licence fields and the part name
        /// submitSecurityLicense.
        /// </summary>
        public async Task<bool> SubmitLicenseRequest(SecurityLicense securityLicense, List<ComplianceRenewalAttachment> addedFile, Attachment attachmentToBeDeleted)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Headers.ContentType.MediaType = "multipart/form-data";

            var employeeLicenseProcessSubmitDTO = new EmployeeLicenseProcessSubmitDTO
            {
                EmployeeID = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyID = UserDefaultsManager.CurrentUserCompanyId,
                State = securityLicense.State,
                LicenseNumber = securityLicense.LicenseNumber,
                ExpiryDate = securityLicense.DueDateDateTime.Value,
                ModifiedByID = UserDefaultsManager.CurrentUserEmployeeId,
                EmployeeSecurityLicenseProcessID = securityLicense.EmployeeSecurityLicenseProcessID,
                EmployeeSecurityLicenseProcessAttachment = new List<EmployeeSecurityLicenseProcessAttachment>()
            };

            foreach (var licenseAttachment in addedFile)
            {
                if (licenseAttachment.IsLocalFile)
                {
                    ProvideLocalAttachment(content, licenseAttachment.LocalFile);
                }
                else
                {
                    ProvideEmployeeLicenseRemoteAttachment(employeeLicenseProcessSubmitDTO, licenseAttachment.RemoteAttachment);
                }
            }

            var serializedRegularInformation = JsonConvert.SerializeObject(employeeLicenseProcessSubmitDTO);
            var regularInformationRequestContent = new StringContent(serializedRegularInformation, Encoding.UTF8, "application/json");

            content.Add(regularInformationRequestContent, "submitSecurityLicense");

            return (await CustomSendAsync(EndpointName.FirstEndpoints.SubmitLicenseRequest, content)).IsSuccessStatusCode;
        }

        /// <summary>
        /// Records a remote attachment by reference: its FileName and AzureFileName go into the
        /// DTO, linked to the DTO's licence process id and with the employee as creator, so no file
        /// bytes are sent for it.
        /// </summary>
        void ProvideEmployeeLicenseRemoteAttachment(EmployeeLicenseProcessSubmitDTO employeeLicenseProcessSubmitDTO, Attachment remoteAttachment)
        {
            employeeLicenseProcessSubmitDTO.EmployeeSecurityLicenseProcessAttachment.Add(new EmployeeSecurityLicenseProcessAttachment
            {
                EmployeeSecurityLicenseProcessID = employeeLicenseProcessSubmitDTO.EmployeeSecurityLicenseProcessID,
                CreatedBy = employeeLicenseProcessSubmitDTO.EmployeeID,
                Attachment = new AttachmentInformation
                {
                    FileName = remoteAttachment.FileName,
                    URLString = remoteAttachment.AzureFileName,
                    CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId
                }
            });
        }

        /// <summary>
        /// Works like the licence helper but links the attachment to the DTO's RenewalID, which the
        /// object initializer sets before the loop calls this.
        /// </summary>
        void ProvideEmployeeRenewalRemoteAttachment(EmployeeRenewalProcessSubmitDTO employeeRenewalProcessSubmitDTO, Attachment remoteAttachment)
        {
            employeeRenewalProcessSubmitDTO.EmployeeRenewalProcessAttachment.Add(new EmployeeRenewalProcessAttachment
            {
                RenewalID = employeeRenewalProcessSubmitDTO.RenewalID,
                CreatedBy = employeeRenewalProcessSubmitDTO.EmployeeID,
                Attachment = new AttachmentInformation
                {
                    FileName = remoteAttachment.FileName,
                    URLString = remoteAttachment.AzureFileName,
                    CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId
                }
            });
        }

        void ProvideLocalAttachment(MultipartFormDataContent content, MultipartRequestFile localFile)
        {
            // Rewinds the stream so the whole file is sent even if it was read before; the stream
            // must be seekable, or setting Position throws NotSupportedException.
            localFile.Stream.Position = 0;
            StreamContent contentFile = new StreamContent(localFile.Stream);
            contentFile.Headers.ContentType = new MediaTypeHeaderValue(localFile.HeaderTypeValue);
            // Every local file uses the part name AddedFiles and keeps its own file name, so
            // several files can be sent under that one name.
            content.Add(contentFile, "AddedFiles", localFile.FileName);
        }
    }
}
