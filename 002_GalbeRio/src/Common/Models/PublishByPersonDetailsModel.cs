/*
 * Holds one employee's row in a publish-by-person list: contact details, shift times and cost,
 * compliance flags, hour figures and nested Shifts of the same type. The active flags, icons and
 * warnings are derived from the stored fields on every read, so they follow later changes to those
 * fields.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GalbeRio.Common.Models
{
	public class PublishByPersonDetailsModel
	{
		public string Name { get; set; }

		public string EmailAddress { get; set; }

		public string MobileNumber { get; set; }

		public int EmployeeId { get; set; }

		public bool IsCriticalLicenseCompliant { get; set; }

		public DateTime ShiftStartTime { get; set; }

		public DateTime ShiftEndTime { get; set; }

		public int ScheduleShiftId { get; set; }

		public decimal ExcessHours { get; set; }

		public bool HasExcessHours { get; set; }

		public bool IsSecurityLicenseCompliant { get; set; }

		public bool IsRenewalCompliant { get; set; }

		public bool IsSkillCompliant { get; set; }

		public bool IsEmailActive => !string.IsNullOrEmpty(EmailAddress);

		public bool IsMobileActive => !string.IsNullOrEmpty(MobileNumber);

		/// <summary>
		/// Shows thumbs_up.png when a mobile number is present and warning_icon.png when it is null
		/// or empty; EmailImgSrc applies the same rule to the email address.
		/// </summary>
		public ImageSource MobileImgSrc { get { return IsMobileActive ? ImageSource.FromFile("thumbs_up.png") : ImageSource.FromFile("warning_icon.png"); } }

		public ImageSource EmailImgSrc { get { return IsEmailActive ? ImageSource.FromFile("thumbs_up.png") : ImageSource.FromFile("warning_icon.png"); } }

		public string DisplayText => Name;

		public decimal ShiftCost { get; set; }

		public decimal OvertimeHours { get; set; }

		public bool HasOvertimeHours { get; set; }

		public bool HasExceededWeekHrsBasedOnExistingShifts { get; set; }

		/// <summary>
		/// True if either excess-hours flag is set, overtime is flagged or the critical license
		/// check fails; the security, renewal and skill flags do not affect it.
		/// </summary>
		public bool HasShiftWarning => HasExcessHours || HasExceededWeekHrsBasedOnExistingShifts || !IsCriticalLicenseCompliant || HasOvertimeHours;

		/// <summary>
		/// Narrower than HasShiftWarning: only the two excess-hours flags count, not licenses or
		/// overtime.
		/// </summary>
		public bool HasExcessHoursShiftOrWeekBased => HasExcessHours || HasExceededWeekHrsBasedOnExistingShifts;

		public decimal MaxHours { get; set; }
		public List<PublishByPersonDetailsModel> Shifts { get; set; }
	}
}
