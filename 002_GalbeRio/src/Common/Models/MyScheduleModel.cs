/*
 * Holds an employee's schedule: availability entries, shifts and day notes. Each shift wraps its
 * schedule details, timesheet entry and notes, and uses them to decide whether clock-in is offered
 * now. The details turn a nullable IsConfirmed into a pending, confirmed or rejected status, and
 * that check reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeRio.Common.Models
{
    public class MyScheduleEntries
    {
        public List<CalendarEventModel> Availabilities { get; set; }
        public List<EmployeeScheduleShift> Shifts { get; set; }
        public List<ScheduleNoteModel> DayNotes { get; set; }
    }

    public class EmployeeScheduleShift
    {
        public DateTime StartDate { get; set; }
        public TimesheetEntry TimeSheetEntry { get; set; }
        public List<TimeSheetNote> TimeSheetNotes { get; set; }
        public bool IsShiftconfirmationEnabled { get; set; }
        public EmployeeScheduleType EmployeeScheduleType { get; set; }
        public EmployeeScheduleShiftDetails EmployeeSchedule { get; set; }
        public bool BatchHasOngoingShift { get; set; }
        public ForceClockOutType? ForceClockOutType { get; set; }
        /// <summary>
        /// Checks run in order and the first match wins. Missing schedule details, a required
        /// confirmation whose status is not Confirmed, or another ongoing shift in the batch each
        /// return false before the timesheet is looked at.
        /// </summary>
        public bool IsAvailableForClockIn
        {
            get
            {
                if (EmployeeSchedule == null)
                {
                    return false;
                }
                else if (EmployeeSchedule.ConfirmationStatus != ShiftConfirmationStatus.Confirmed && IsShiftconfirmationEnabled)
                {
                    return false;
                }
                else if (BatchHasOngoingShift)
                {
                    return false;
                }
                else if (EmployeeSchedule.TimeSheetEntry != null)
                {
                    // Only Work entries count here. Entries of other types on the same timesheet
                    // neither block nor allow clock-in.
                    var totalTimeClockEntries = EmployeeSchedule.TimeSheetEntry.TimeClockEntries.Where(tce => tce.EntryType == TimeClockEntryType.Work).ToList();
                    var totalTimeClockEntriesOnGoing = totalTimeClockEntries.Where(tce => tce.TimeOut == null).ToList().Count();
                    // When there are work entries and every one has a TimeOut, none is ongoing, so
                    // clock-in is refused.
                    if (totalTimeClockEntries.Count > 0 && totalTimeClockEntriesOnGoing == 0)
                    {
                        return false;
                    }else if (totalTimeClockEntries.Count == 0 && totalTimeClockEntriesOnGoing == 0)
                    {
                        // A timesheet with no work entries is treated the same as having no
                        // timesheet. An open work entry matches neither branch and ends at the
                        // final false.
                        DateTime currentDateTime = DateTime.Now;
                        // DateTime.Now is local time, so EndTime must use the same clock. A shift
                        // ending at 17:00 checked at 15:00 returns true; checked at 17:00 it
                        // returns false.
                        if (EmployeeSchedule.EndTime > currentDateTime)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    DateTime currentDateTime = DateTime.Now;
                    if (EmployeeSchedule.EndTime > currentDateTime)
                    {
                        return true;
                    }
                }

                // Reached when a work entry is still ongoing or the shift's end time has passed.
                return false;
            }
        }
    }

    public class EmployeeScheduleShiftDetails
    {
        public int Id { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public bool IsPublished { get; set; }
        public int PositionId { get; set; }
        public string PositionName { get; set; }
        public int? SitePositionId { get; set; }
        public string SitePositionName { get; set; }
        public bool IsActivePosition { get; set; }
        public bool IsPositionSignatureTimeClockEnabled { get; set; }
        public bool IsManagerSignOffEnabled { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int EndType { get; set; }
        public bool CanViewNotes { get; set; }
        public string Note { get; set; }
        public string LongNote { get; set; }
        public string PositionNote { get; set; }
        public int DayIndex { get; set; }
        public int PublishedShiftId { get; set; }
        public int? EmployeeId { get; set; }
        public int? ScheduleShiftOfferDetailsID { get; set; }
        public ShiftOfferDetail ScheduleShiftOfferDetail { get; set; }
        public List<ScheduleNoteModel> DayNotes { get; set; }
        public bool? IsConfirmed { get; set; }
        public ShiftConfirmationStatus ConfirmationStatus
        {
            get
            {
                // Null means no answer yet (Pending), true means Confirmed and false means
                // Rejected. When confirmation is enabled, both Pending and Rejected block clock-in
                // above.
                if(IsConfirmed == null)
                {
                    return ShiftConfirmationStatus.Pending;
                }
                else if(IsConfirmed == true)
                {
                    return ShiftConfirmationStatus.Confirmed;
                }
                else
                {
                    return ShiftConfirmationStatus.Rejected;
                }
            }
        }
        public TimesheetEntry TimeSheetEntry { get; set; }
        public bool IsSubcontract { get; set; }
        public string SubcontractName { get; set; }
        public List<PositionCustomIDConfiguration> PositionCustomIDConfigurations { get; set; }
        public List<Question.Question> CustomQuestion { get; set; }
    }

    /// <summary>
    /// Extends EmployeeShiftModel with the shift note, long note and position note.
    /// </summary>
    public class MyScheduleShiftModel : EmployeeShiftModel
    {
        public string Note { get; set; }
        public string LongNote { get; set; }
        public string PositionNote { get; set; }
    }
}
