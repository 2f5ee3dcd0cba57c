/*
 * An employee's renewal record that is also a BaseComplianceRenewal. The base display members map
 * onto its own fields. The status label prefers an explicit process status; otherwise it falls
 * back to a date check against ReminderDays, which gives "Expired", "Expiring soon" or an empty
 * string. IsCritical and IsExpired are separate checks on Status and Date.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Common.Models.Renewal
{
	public class EmployeeRenewal : BaseComplianceRenewal
	{
		public bool IsRequired { get; set; }

		public int EmployeeRenewalID { get; set; }
		public int EmployeeID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string DueDate { get; set; }
		public string Info { get; set; }
		public string Status { get; set; }
		public DateTime? Date { get; set; }
		public string ReferenceNumber { get; set; }
		public int? FileAttachmentId { get; set; }
		/// <summary>
		/// Declared again here, so it hides the base class's Attachment. Code holding a
		/// BaseComplianceRenewal reference reads and writes a different property.
		/// </summary>
		public Attachment Attachment { get; set; }
		public int RenewalID { get; set; }
		public List<EmployeeRenewalRequest> EmployeeRenewalRequests { get; set; }
		public string RejectionReason { get; set; }
		public List<EmployeeRenewalAttachment> EmployeeRenewalAttachments { get; set; }
		public int? ReminderDays { get; set; }

		public EmployeeRenewal()
		{

		}

		/// <summary>
		/// Assigns the listed fields one by one. Attachment and the EmployeeRenewalAttachments list
		/// are shared by reference. EmployeeRenewalRequests, IsRequired and the base-class state
		/// such as ProcessStatus stay at their defaults.
		/// </summary>
		public EmployeeRenewal(EmployeeRenewal employeeRenewal)
		{
			EmployeeRenewalID = employeeRenewal.EmployeeRenewalID;
			EmployeeID = employeeRenewal.EmployeeID;
			Name = employeeRenewal.Name;
			Description = employeeRenewal.Description;
			DueDate = employeeRenewal.DueDate;
			Info = employeeRenewal.Info;
			Status = employeeRenewal.Status;
			Date = employeeRenewal.Date;
			ReferenceNumber = employeeRenewal.ReferenceNumber;
			FileAttachmentId = employeeRenewal.FileAttachmentId;
			Attachment = employeeRenewal.Attachment;
			RenewalID = employeeRenewal.RenewalID;
			ReminderDays = employeeRenewal.ReminderDays;
			RejectionReason = employeeRenewal.RejectionReason;
			EmployeeRenewalAttachments = employeeRenewal.EmployeeRenewalAttachments;
		}

		public bool IsCritical
		{
			get
			{
				if (Status == null)
				{
					return false;
				}

				// A case-insensitive match against CRITICAL_TAG, so "critical" also counts.
				return Status.ToLower() == CRITICAL_TAG.ToLower();
			}
		}

		public bool IsExpired
		{
			get
			{
				var now = DateTime.Now;
				// When Date is null, the lifted comparison yields false, so an item without a date
				// is never expired. The current time is local.
				return now > Date;
			}
		}

        public override int Id => EmployeeRenewalID;
        public override string DisplayDescription => Description;
        public override string DisplayReferenceNumber => ReferenceNumber??string.Empty;
        public override string DisplayDateTime => Date.HasValue ? Date.Value.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT) : string.Empty;

	    /// <summary>
	    /// A matched process status always wins. A null ProcessStatus, or any other value, falls
	    /// through to the date-based label.
	    /// </summary>
	    public override string ProcessStatusLabel
		{
            get {
				switch (ProcessStatus)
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
                    default:
                        return CheckExpiry();
                }
            }
		}

        public override string CheckExpiry()
		{
			// A null ReminderDays becomes 0, so "Expiring soon" then only appears when Date equals
			// the current moment.
			int days = ReminderDays.HasValue ? ReminderDays.Value : 0;

			if (Date.HasValue)
			{
				// Expiry is checked first, so a past date never reports as "Expiring soon".
				if (Date.Value < DateTime.Now)
				{
					return "Expired";
				}
			}
			if (Date.HasValue)
			{
				// Example: with ReminderDays 14 and Date 10 days ahead, the reminder point is 4
				// days ago, so the result is "Expiring soon". With Date 20 days ahead, it is 6
				// days ahead, so the result is an empty string.
				if (Date.Value.AddDays(days * -1) <= DateTime.Now)
				{
					return "Expiring soon";
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// A private instance field, compared ignoring case in IsCritical.
		/// </summary>
		string CRITICAL_TAG = "Critical";
	}
}
