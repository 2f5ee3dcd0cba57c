/*
 * Holds one scheduled shift: times, position and location, its employee or subcontractor, notes,
 * offer, timesheet, pay and role template data. Computed properties turn these into a confirmation
 * status, display text and offer states. EmployeeName, IsStatusApprovedToSomeoneElse and
 * IsStatusPending also read UserDefaultsManager for the account type or the current employee id,
 * so their results depend on the signed-in user and can change between reads.
 */
using System;
using System.Collections.Generic;
using Utils = GalbeRio.Common.Helpers.Utils;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
	public class EmployeeShiftModel : BaseModel
	{
		public int Id { get; set; }
		public int? PublishedShiftId { get; set; }
		public int PositionID { get; set; }
		public string PositionName { get; set; }
		public int LocationID { get; set; }
		public int? EmployeeID { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string SubcontractorAbbreviation { get; set; }
		public EmployeeModel Employee { get; set; }
		public int BreakMinutes { get; set; }
		public string Notes { get; set; }
		public bool IsVisibleToStaff { get; set; }
		public string LocationName { get; set; }
		public virtual AssignedLocationModel Location { get; set; }
		public EndTypeEnum EndType { get; set; }
		public bool? IsConfirmed { get; set; }
		public bool HasInvalidLicenses { get; set; }
		public int? ScheduleShiftOfferDetailsID { get; set; }
		public ShiftOfferDetail ScheduleShiftOfferDetail { get; set; }
		public bool? IsSecurityLicenseOptional { get; set; }
		public bool CanViewNotes { get; set; }
		public string PositionNote { get; set; }
		public string LongNotes { get; set; }
		public string InternalNotes { get; set; }
		public string CustomerNote { get; set; }
		public string InvoiceNote { get; set; }
		public string PONumber { get; set; }
		public bool IsTimeSheetLocked { get; set; }
		public EmployeeTimesheetModel EmployeeTimesheetEntry { get; set; }
		public Subcontractor Subcontractor { get; set; }
		public bool IsSharedShift { get; set; }
		public bool IsSharedShiftCopy { get; set; }
		public PayGroup PayGroup { get; set; }
		public CustomerRate CustomerRate { get; set; }
		public Client.Models.ComplianceRoleTemplate.ComplianceRoleTemplate RoleTemplate { get; set; }
		public int? SitePositionId { get; set; }
		public string SitePositionName { get; set; }
		public Client.Models.SitePosition SitePosition { get; set; }
		public int? RoleTemplateId { get; set; }
		public string RoleTemplateName { get; set; }
		public bool IsSubContractorDelegated { get; set; }
		public int ShiftOriginCompanyId { get; set; }
		public bool AutoPublishEnabled { get; set; }
		public bool IsShared { get; set; }

		/// <summary>
		/// True whenever a timesheet entry is attached, whatever its contents.
		/// </summary>
		public bool HasTimeSheet => EmployeeTimesheetEntry != null;
		/// <summary>
		/// A null IsConfirmed maps to Pending, true to Confirmed and false to Rejected.
		/// </summary>
		public ShiftConfirmationStatus ConfirmationStatus
		{
			get
			{
				if (!IsConfirmed.HasValue)
					return ShiftConfirmationStatus.Pending;

				return (IsConfirmed.HasValue && IsConfirmed.Value == true)
					 ? ShiftConfirmationStatus.Confirmed
					 : ShiftConfirmationStatus.Rejected;
			}

		}
		public string DisplayScheduleText
		{
			get
			{
				var endTimeDisplay = Utils.GetTimeDisplayText(EndTime);

				// Any EndType other than Time hides the clock time: Close shows "Close", every
				// other value shows "Required", giving for example "<start> - Close".
				if (EndType != EndTypeEnum.Time)
					endTimeDisplay = EndType == EndTypeEnum.Close ? "Close" : "Required";

				return $"{Utils.GetTimeDisplayText(StartTime)} - {endTimeDisplay}";
			}
		}

		/// <summary>
		/// Builds the list label; when an employee is attached it takes precedence over a
		/// subcontractor, and only the bare-time branches apply the EndType wording.
		/// </summary>
		public string DisplayText
		{
			get
			{
				var endTimeDisplay = Utils.GetTimeDisplayText(EndTime);

				if (EndType != EndTypeEnum.Time)
					endTimeDisplay = EndType == EndTypeEnum.Close ? "Close" : "Required";

				// With neither an employee nor a subcontractor the text matches
				// DisplayScheduleText.
				if (Employee == null && this.Subcontractor == null)
					return $"{Utils.GetTimeDisplayText(StartTime)} - {endTimeDisplay}";
				else if (Employee != null)
					return $"{Utils.GetTimeDisplayText(StartTime)} - {Utils.GetTimeDisplayText(EndTime)}" + " | " + EmployeeName;
				else if (this.Subcontractor == null)
					return $"{Utils.GetTimeDisplayText(StartTime)} - {endTimeDisplay}";
				else
					return $"{Utils.GetTimeDisplayText(StartTime)} - {Utils.GetTimeDisplayText(EndTime)}" + " | " + this.Subcontractor.SubcontractorName;
			}
		}

		public string EmployeeName
		{
			get
			{
				// Without an Employee object the name is built from the flat fields; null names
				// become empty, so the separating spaces stay, e.g. FirstName null, LastName "B"
				// and abbreviation "XY" give " B XY".
				if (Employee == null)
				{
					// Customer accounts never see the subcontractor abbreviation.
					var subcon = UserDefaultsManager.IsCustomerAccount ? string.Empty : $"{SubcontractorAbbreviation}";
					return
						$"{FirstName ?? string.Empty} {LastName ?? string.Empty} {subcon}";
				}
				// With an Employee object the same rule applies: customer accounts get
				// FullNameKnownAs, all others the variant with the subcontractor.
				return UserDefaultsManager.IsCustomerAccount
					? Employee.FullNameKnownAs
					: Employee.FullNameKnownAsWithSubcon;
			}
		}

		public bool IsEmail { get; set; }

		public bool IsMobile { get; set; }

		public bool IsNotification { get; set; }

		public string Note { get; set; }
		/// <summary>
		/// Starts as an empty list, so reading it on a new instance never yields null.
		/// </summary>
		public List<ScheduleConflict> ScheduleConflicts { get; set; } = new List<ScheduleConflict>();
		/// <summary>
		/// True only when the staff offer exists, was accepted, belongs to an employee other than
		/// the current user and IsApproved is true; a missing offer or a null IsApproved gives
		/// false.
		/// </summary>
		public bool IsStatusApprovedToSomeoneElse
		{
			get
			{
				var employeeId = UserDefaultsManager.CurrentUserEmployeeId;

				if (ScheduleShiftOfferDetail == null)
					return false;
				if (ScheduleShiftOfferDetail.StaffOffer == null)
					return false;

				var staffOffer = ScheduleShiftOfferDetail.StaffOffer;
				if (staffOffer.IsOfferAccepted.HasValue)
				{
					if (staffOffer.IsOfferAccepted.Value)
					{
						if (staffOffer.EmployeeID != employeeId)
						{
							if (staffOffer.IsApproved.HasValue)
								return staffOffer.IsApproved.Value;
						}
					}
				}

				return false;
			}
		}
		/// <summary>
		/// True when the staff offer was accepted by the current user, whatever its approval state;
		/// a missing offer or a null IsOfferAccepted gives false.
		/// </summary>
		public bool IsStatusPending
		{
			get
			{
				var employeeId = UserDefaultsManager.CurrentUserEmployeeId;

				if (ScheduleShiftOfferDetail == null)
					return false;
				if (ScheduleShiftOfferDetail.StaffOffer == null)
					return false;

				var staffOffer = ScheduleShiftOfferDetail.StaffOffer;
				if (staffOffer.IsOfferAccepted.HasValue)
				{
					if (staffOffer.IsOfferAccepted.Value)
					{
						if (staffOffer.EmployeeID == employeeId)
							return true;
					}
				}

				return false;
			}
		}
		/// <summary>
		/// A null or zero PublishedShiftId both count as having no published shift.
		/// </summary>
		public bool HasShift
		{
			get
			{
				if (!PublishedShiftId.HasValue)
					return false;
				else
					return PublishedShiftId.Value != 0;
			}
		}
	}
}
