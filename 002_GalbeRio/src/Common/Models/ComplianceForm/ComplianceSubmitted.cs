/*
 * Describes a compliance report as it is listed after submission: ids and names for site,
 * position, location and customer, audit fields and approval state. It also derives the status
 * text shown for the report from its upload state, its status and its notification id.
 */
using System;
using Newtonsoft.Json;
using GalbeRio.Common.Helpers;


namespace GalbeRio.Common.Models.ComplianceForm
{
    public class ComplianceSubmitted
    {
        public int NotificationID { get; set; }
        public IncidentReporUploadStatus UploadStatus { get; set; }
        public int ComplianceID { get; set; }
        public int? ComplianceFormTemplateId { get; set; }
        public int? LocationID { get; set; }
        public int? PositionID { get; set; }
        public string PositionName { get; set; }
        public string ComplianceReportId { get; set; }
        public int? PatrolSiteId { get; set; }
        public string PatrolSiteName { get; set; }
        public string CustomerName { get; set; }
        public string LocationName { get; set; }
        public string SiteName { get; set; }
        public string Status { get; set; }
        public int? EmployeeID { get; set; }
        public int? ModifiedBy { get; set; }
        public string Title { get; set; }
        public string Site { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public ComplianceSubmittedType ComplianceSubmittedType { get; set; }
        public int LocalReferenceComplianceID { get; set; }

        public string SubmittedByName { get; set; }
        public string ModifiedByName { get; set; }

        public bool IsEnableToShowInCustomerPortal { get; set; }
        public bool? IsApproved { get; set; }

        public int? PreviousComplianceID { get; set; }

        /// <summary>
        /// The checks run in order. A pending upload comes first, then a null status reads as
        /// failed, then a non-zero NotificationID, then a status that equals the submit tag once
        /// lower-cased. Any other status is returned with its first letter capitalised.
        /// </summary>
        public string UploadAndStatusMessage
        {
            get
            {
                if (UploadStatus == IncidentReporUploadStatus.Pending)
                    return Constants.INCIDENT_REPORT_UPLOAD_REPORT_STATUS;

                // This null check must come before the ToLower call below, which would throw on a
                // null Status.
                if (Status == null)
                    return Constants.INCIDENT_REPORT_FAILED_REPORT_STATUS;

                if (NotificationID != 0)
                    return Constants.INCIDENT_REPORT_UPLOAD_UPDATE_REPORT_STATUS;

                if (Status.ToLower().Equals(Constants.INCIDENT_REPORT_SUBMIT_TAG))
                    return Constants.INCIDENT_REPORT_SUBMITTED_REPORT_STATUS;

                return Status.CapitalizeFirstLetter();
            }
        }

        /// <summary>
        /// Computed from PatrolSiteName and left out of JSON. A null or empty name gives false,
        /// because null?.Length &gt; 0 is false.
        /// </summary>
        [JsonIgnore]
        public bool IsPatrolSiteNameVisible
        {
            get
            { 
                return PatrolSiteName?.Length > 0;
            }
        }

        /// <summary>
        /// Set locally and never serialized; it starts as false.
        /// </summary>
        [JsonIgnore]
        public bool IsManagerAccessedReport { get; set; } = false;
    }
}
