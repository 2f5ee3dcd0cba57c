/*
 * Master security license record holding a number, a state, an optional expiry and optional
 * reminder days. It can be linked to a subcontractor by ID, name and abbreviation, and to a file
 * attachment by ID and object.
 */
using System;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models
{
    public class MasterSecurityLicense
    {
        public int MasterSecurityLicenseID { get; set; }
        public int? SubcontractorID { get; set; }
        public string LicenseNumber { get; set; }
        public string State { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public int? ReminderDays { get; set; }
        public int? FileAttachmentID { get; set; }
        public string SubcontractorName { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public virtual Attachment FileAttachment { get; set; }
    }
}
