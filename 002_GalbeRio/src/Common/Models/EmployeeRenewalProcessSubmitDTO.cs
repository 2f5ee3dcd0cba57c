/*
 * Payload for submitting an employee renewal process. It names the renewal and employee renewal
 * IDs, a reference number, the expiry and the modifier, and carries one attachment plus a list of
 * process attachment records.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Common.Models
{
    public class EmployeeRenewalProcessSubmitDTO
    {
        public int EmployeeID { get; set; }
        public int CompanyID { get; set; }
        public int RenewalID { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int ModifiedByID { get; set; }
        public AttachmentInformation Attachment { get; set; }
        public int EmployeeRenewalID { get; set; }
        public List<EmployeeRenewalProcessAttachment> EmployeeRenewalProcessAttachment { get; set; }
    }
}
