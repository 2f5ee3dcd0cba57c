/*
 * Holds a company's three license records (master license, public liability and worker company).
 * Each has a text value, an optional expiry date, an optional attachment ID and the attachment
 * object itself, so one company row carries all three documents side by side.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class CompanyLicenseDetail
    {
        public int CompanyID { get; set; }
        public string MasterLicense { get; set; }
        public DateTime? MasterLicenseExpiryDate { get; set; }
        public string PublicLiability { get; set; }
        public DateTime? PublicLiabilityExpiryDate { get; set; }
        public string WorkerCompany { get; set; }
        public DateTime? WorkerCompanyExpiryDate { get; set; }
        public int? MasterLicenseAttachmentID { get; set; }
        public int? PublicLiabilityAttachmentID { get; set; }
        public int? WorkerCompanyAttachmentID { get; set; }
        public Attachment MasterLicenseAttachment { get; set; }
        public Attachment PublicLiabilityAttachment { get; set; }
        public Attachment WorkerCompanyAttachment { get; set; }
    }
}
