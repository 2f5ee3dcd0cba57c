/*
 * Log of one mobile time clock action: employee, company, location and position ids, numeric
 * action and log types, device OS, name and type, app version, device and creation times,
 * coordinates and argument text.
 */
using System;
namespace GalbeRio.Common.Models.TimeClock
{
    public class MobileTimeClockLog
    {
		public int ID { get; set; }

		public int EmployeeID { get; set; }

		public int CompanyID { get; set; }

		public int LocationID { get; set; }

		public int PositionID { get; set; }

		/// <summary>
		/// Nullable, so an action can be logged with no published shift.
		/// </summary>
		public int? PublishedShiftID { get; set; }

		public int TimeClockActionType { get; set; }

		public int TimeClockLogType { get; set; }

		public string DeviceOS { get; set; }

		public string AppVersion { get; set; }
		
		public DateTime DeviceTime { get; set; }
		
		public DateTime DateCreated { get; set; }
		
		public string UserCoordinates { get; set; }
		
		public string SiteCoordinates { get; set; }

        public string Arguments { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }
    }
}
