/*
 * Groups shift changes and leave changes into updated and added lists for a date range.
 * UpdateLeaveRequestModel has the same shape with calendar events in place of shifts, plus an
 * approver id.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class ScheduleShiftRequestModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<ScheduleShiftInfoRequestModel> Updated { get; set; }
        public List<ScheduleShiftInfoRequestModel> Added { get; set; }

        public List<LeaveRequestModel> UpdatedLeaves { get; set; }
        public List<LeaveRequestModel> AddedLeaves { get; set; }
    }

    public class UpdateLeaveRequestModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<CalendarEventModel> Updated { get; set; }
        public List<CalendarEventModel> Added { get; set; }

        public List<LeaveRequestModel> UpdatedLeaves { get; set; }
        public List<LeaveRequestModel> AddedLeaves { get; set; }

		/// <summary>
		/// A non-nullable int, so an unset approver reads as 0.
		/// </summary>
		public int Approver { get; set; }
    }
}
