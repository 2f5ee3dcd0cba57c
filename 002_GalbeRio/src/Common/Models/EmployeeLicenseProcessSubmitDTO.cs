/*
 * Payload for submitting an employee security license process: license number, state, expiry, the
 * modifying user, a list of attachments and an optional existing process ID.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Common.Models
{
    public class EmployeeLicenseProcessSubmitDTO
    {
        public int EmployeeID { get; set; }
        public int CompanyID { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Read-only alias of State with no storage of its own, so setting State also changes the
        /// value read here.
        /// </summary>
        public string LicenceSector { get => State; }
        public string LicenseNumber { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int ModifiedByID { get; set; }
        public List<AttachmentInformation> Attachment { get; set; }
        public int? EmployeeSecurityLicenseProcessID { get; set; }
        public List<EmployeeSecurityLicenseProcessAttachment> EmployeeSecurityLicenseProcessAttachment { get; set; }
    }

}
