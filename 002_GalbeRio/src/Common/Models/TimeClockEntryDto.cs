/*
 * Carries one clock-in or clock-out record: times, who entered each side, comments, GPS positions
 * and accuracy, off-site state, device details and site policy flags. DeviceName, AppVersion,
 * TimeClockInputType and TimeOffset are not stored but read from the device and clock on every
 * access. Clone gives a copy that can be changed without touching the original's value fields.
 */
using System;
using Xamarin.Essentials;
using GalbeRio.Common.Helpers;

namespace GalbeRio.Common.Models
{
	public class TimeClockEntryDto
	{
		public int Id { get; set; }

		public int EmployeeId { get; set; }

		public int? TimeSheetEntryId { get; set; }

		public TimeClockEntryType EntryType { get; set; }

		public DateTime TimeIn { get; set; }

		public DateTime? TimeOut { get; set; }

		public int InEnteredById { get; set; }

		public string InComment { get; set; }

		public int? OutEnteredById { get; set; }

		public string OutComment { get; set; }

		public string Notes { get; set; }

		public double? InLongitude { get; set; }

		public double? InLatitude { get; set; }

		public double? OutLongitude { get; set; }

		public double? OutLatitude { get; set; }

		public bool? isClockOutOffSite { get; set; }

		public DateTime? DeviceTimeOut { get; set; }

		public int? ErrorAccuracy { get; set; }

		public DateTime? GPSTimeStamp { get; set; }

		public bool? IsOffSite { get; set; }

		public DateTime? DeviceTime { get; set; }

		public TimeClockOffSiteType OffSiteType { get; set; }

		public bool IsManagerApprovedClockOut { get; set; }

		public string CustomerManagerName { get; set; }

		public string DeviceId { get; set; }

		public string DeviceName => DeviceInfo.Model;

        /// <summary>
        /// Version and build from AppInfo, e.g. version 2.1 build 45 gives "2.1(45)".
        /// </summary>
        public string AppVersion => $"{AppInfo.VersionString}({AppInfo.BuildString})";

        /// <summary>
        /// Always Mobile for entries built from this type.
        /// </summary>
        public TimeClockInputType TimeClockInputType => TimeClockInputType.Mobile;

		public bool? IsSignatureEnabled { get; set; }
		public bool? IsPhotoCaptureEnabled { get; set; }
		public int? SiteMaxDistanceThreshold { get; set; }
		public double? SiteLongitude { get; set; }
		public double? SiteLatitude { get; set; }
		public string PSDetails { get; set; }
		public bool? HasRecognizedPolicyDocument { get; set; }
		public bool? IsPolicyDocumentEnabled { get; set; }
		public bool? IsPolicyDocumentDisclaimerEnabled { get; set; }

		/// <summary>
		/// The whole-hour part of the device's current UTC offset at the moment of reading, e.g. 10
		/// at UTC+10:00 and -5 at UTC-05:00.
		/// </summary>
		public int TimeOffset => (new DateTimeOffset(DateTime.Now).Offset.Hours);

        /// <summary>
        /// Starts at 0 for each new entry.
        /// </summary>
        public int GPSRefreshCount { get; set; } = 0;

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy: value and nullable fields are copied, while
			// strings and other references point to the same objects.
			return this.MemberwiseClone();
		}
	}
}
