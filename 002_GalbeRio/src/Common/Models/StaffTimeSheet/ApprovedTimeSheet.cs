/*
 * Formats an approved timesheet row for display. It sets scheduled, time clock, staff-submitted
 * and approved times side by side, all using the shared time format constant. Nullable times fall
 * back to placeholder text, while the approved start and end are always present and always
 * formatted.
 */
using System;
namespace GalbeRio.Common.Models.StaffTimeSheet
{
    public class ApprovedTimeSheet
    {
        public string LocationName { get; set; }
        public string PositionName { get; set; }
        public string SitePositionName { get; set; }
        public DateTime? ScheduledStartTime { get; set; }
        public DateTime? ScheduledEndTime { get; set; }
        public DateTime? TimeClockStartTime { get; set; }
        public DateTime? TimeClockEndTime { get; set; }
        public DateTime TimeSheetStartTime { get; set; }
        public DateTime TimeSheetEndTime { get; set; }
        public int BreakMinutes { get; set; }
        public string TotalShiftHours { get; set; }
        public DateTime? StaffSubmittedTimeSheetStartTime { get; set; }
        public DateTime? StaffSubmittedTimeSheetEndTime { get; set; }

        /// <summary>
        /// Both submitted times must be present; a single one counts as no employee timesheet.
        /// </summary>
        public bool HasEmployeeTimesheet
        {
            get
            {
                return StaffSubmittedTimeSheetStartTime != null && 
                       StaffSubmittedTimeSheetEndTime != null;
            }
        }

        /// <summary>
        /// Empty when there is no employee timesheet. Otherwise it shows "start - end" in the
        /// default time format.
        /// </summary>
        public string EmployeeTimesheetDisplay
        {
            get
            {
                return !HasEmployeeTimesheet
                ? string.Empty
                : StaffSubmittedTimeSheetStartTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT) +
                       " - " + StaffSubmittedTimeSheetEndTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT);
            }
        }

        /// <summary>
        /// Whether the shift was scheduled is decided by the start time alone; without it, the
        /// unscheduled-entry constant is shown.
        /// </summary>
        public string ScheduledShiftDisplay
        {
            get
            {
                return ScheduledStartTime.HasValue
                    ? ScheduledStartTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT) +
                       " - " + ScheduledEndTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT)
                    : Constants.TIMESHEET_UNSCHEDULED_ENTRY;
            }
        }
        /// <summary>
        /// With neither clock time, the no-entry constant is shown. With only one, the missing side
        /// shows "N/A", for example "start - N/A".
        /// </summary>
        public string TimeClockDisplay
        {
            get
            {
                if (!TimeClockStartTime.HasValue && !TimeClockEndTime.HasValue)
                {
                    return Constants.TIMESHEET_NO_ENTRY;
                }
                string startTime = !TimeClockStartTime.HasValue ? "N/A" : TimeClockStartTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT);
                string endTime = TimeClockEndTime.HasValue ? TimeClockEndTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT) : "N/A";
                return startTime + " - " + endTime;
            }
        }
        public string TimeSheetDisplay
        {
            get
            {
                return TimeSheetStartTime.ToString(Constants.DEFAULT_TIME_FORMAT) +
                " - " + TimeSheetEndTime.ToString(Constants.DEFAULT_TIME_FORMAT);
            }
        }
        /// <summary>
        /// The row date comes from the approved timesheet start, formatted with the day format
        /// constant.
        /// </summary>
        public string ShiftDateDisplay
        {
            get
            {
                return TimeSheetStartTime.ToString(Constants.DEFAULT_ROW_DAY_FORMAT);
            }
        }
    }
}
