/*
 * A security licence treated as a compliance-renewal item, supplying the ID, display texts and
 * status label the base type declares. CheckExpiry works from DueDateDateTime, ReminderDays and
 * the local clock. ProcessStatusLabel falls back to CheckExpiry, and IsExpired uses it only on the
 * Uk server. The string DueDate fields do not feed these checks.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Client;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
    public class SecurityLicense : BaseComplianceRenewal
    {
        public SecurityLicense()
        {

        }

        /// <summary>
        /// Copy constructor; the lists and the Attachment end up shared by reference with the
        /// source, not duplicated.
        /// </summary>
        public SecurityLicense(SecurityLicense securityLicense)
        {
            this.SecurityLicenseID = securityLicense.SecurityLicenseID;
            this.EmployeeID = securityLicense.EmployeeID;
            this.ReminderDays = securityLicense.ReminderDays;
            this.Name = securityLicense.Name;
            this.LicenseNumber = securityLicense.LicenseNumber;
            this.DueDateInfo = securityLicense.DueDateInfo;
            this.Status = securityLicense.Status;
            this.DueDate = securityLicense.DueDate;
            this.APIDueDate = securityLicense.APIDueDate;
            this.State = securityLicense.State;
            this.Attachment = securityLicense.Attachment;
            this.EmployeeSecurityLicenseClasses = securityLicense.EmployeeSecurityLicenseClasses;
            this.DueDateDateTime = securityLicense.DueDateDateTime;
            this.RejectionReason = securityLicense.RejectionReason;
            this.EmployeeSecurityLicenseProcessID = securityLicense.EmployeeSecurityLicenseProcessID;
            this.EmployeeSecurityLicenseProcessAttachments = securityLicense.EmployeeSecurityLicenseProcessAttachments;
        }

        public int? SecurityLicenseID { get; set; }
        public int EmployeeID { get; set; }
        public int? ReminderDays { get; set; }
        public string Name { get; set; }
        public string LicenseNumber { get; set; }
        public string DueDateInfo { get; set; }
        public string Status { get; set; }
        public string DueDate { get; set; }
        public DateTime? DueDateDateTime { get; set; }
        public string APIDueDate { get; set; }
        public string State { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        /// <summary>
        /// Name "Patrol" with abbreviation "XY" gives "Patrol (XY)"; with no abbreviation the
        /// joining space stays, giving "Patrol ".
        /// </summary>
        public string FullName
        {
            get
            {
                var subcontractorAbbreviationFormatted = string.IsNullOrEmpty(SubcontractorAbbreviation) ? string.Empty : string.Format("({0})", SubcontractorAbbreviation);
                return string.Format("{0} {1}", Name, subcontractorAbbreviationFormatted);

            }
        }
        public string RejectionReason { get; set; }
        public int? EmployeeSecurityLicenseProcessID { get; set; }
        public List<EmployeeSecurityLicenseProcessAttachment> EmployeeSecurityLicenseProcessAttachments { get; set; }


        public bool IsExpired
        {
            get
            {
                if (UserDefaultsManager.Server == ServerEnum.Uk)
                {
                    return this.CheckExpiry().Equals("Expired");
                }

                // A null Status gives false; any Status other than exactly "Current"
                // (case-sensitive) gives true, so "Not Validated" and "Expired" give true.
                return this.Status != null ? !this.Status.Equals("Current") || this.Status.Equals("Not Validated") : false;
            }
        }

        public Attachment Attachment { get; set; }
        public List<EmployeeSecurityLicenseClass> EmployeeSecurityLicenseClasses { get; set; }
        public override int Id => SecurityLicenseID.GetValueOrDefault();
        /// <summary>
        /// State "NSW" gives "NSW Licence".
        /// </summary>
        public override string DisplayDescription => string.Format("{0} Licence", this.State);
        public override string DisplayReferenceNumber => LicenseNumber != null ? LicenseNumber : string.Empty;
        public override string DisplayDateTime => DueDateDateTime != null ? DueDateDateTime.GetValueOrDefault().ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT) : string.Empty;
        /// <summary>
        /// Gives labels for the five handled process statuses; a null status or any other value
        /// falls through to CheckExpiry, so the label can be "Expired", "Expiring soon" or empty.
        /// </summary>
        public override string ProcessStatusLabel
        {
            get
            {
                if (this.ProcessStatus != null)
                {
                    switch (this.ProcessStatus)
                    {
                        case ProcessStatusEnum.Rejected:
                            return "Rejected";

                        case ProcessStatusEnum.Approved:
                            return "Approved";

                        case ProcessStatusEnum.Submitted:
                            return "Submitted";

                        case ProcessStatusEnum.Followup:
                            return "Follow up";

                        case ProcessStatusEnum.Requested:
                            return "Requested";

                    }
                }
                return this.CheckExpiry();
            }
        }
        /// <summary>
        /// A past due time gives "Expired"; a due time on or within ReminderDays days of now gives
        /// "Expiring soon"; a null due date or a later one gives an empty string. For example, due
        /// in 10 days with ReminderDays 14 puts the check date 4 days back, so the result is
        /// "Expiring soon"; ReminderDays null means a grace of 0.
        /// </summary>
        public override string CheckExpiry()
        {
            int grace = this.ReminderDays.HasValue ? this.ReminderDays.Value : 0;


            if (this.DueDateDateTime.HasValue)
            {
                if (this.DueDateDateTime.Value < DateTime.Now)
                {
                    return "Expired";
                }
            }

            if (this.DueDateDateTime.HasValue)
            {
                if (this.DueDateDateTime.Value.AddDays(grace * -1) <= DateTime.Now)
                {
                    return "Expiring soon";
                }
            }

            return string.Empty;
        }
    }
}
