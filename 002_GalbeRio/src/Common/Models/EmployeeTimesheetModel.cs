/*
 * One timesheet entry as shown to an employee, with display strings for its times and break. Both
 * GetUserNotes and GetUserNotesDisplay call GetNotes with
 * UserDefaultsManager.CurrentUserEmployeeId as it stands when they are read, and they look only at
 * TimeSheetNotes, not at the single TimeSheetNote property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Client;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
    public class EmployeeTimesheetModel
    {
        public int? Id { get; set; }
        public int TimeSheetEntryId { get; set; }
        public int EmployeeId { get; set; }
        public int? PublishedShiftId { get; set; }
        public int LocationId { get; set; }
        public int? SitePositionId { get; set; }
        public int PositionId { get; set; }
        public string SitePositionName { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public int DayIndex { get; set; }
        public string Comment { get; set; }
        public bool IsLocked { get; set; }
        public bool IsApproved { get; set; }
        public int EntryTypeId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public EmployeeModel Employee { get; set; }
        public string PositionName { get; set; }
        public string LocationName { get; set; }
        public bool Approved { get; set; }
        public bool? Rejected { get; set; }
        public int TimesheetEntryType { get; set; }
        /// <summary>
        /// Both time strings use the shared DEFAULT_TIME_FORMAT constant, so changing that constant
        /// changes both.
        /// </summary>
        public string StartTimeDisplay => StartTime.ToString(Constants.DEFAULT_TIME_FORMAT);
        public string EndTimeDisplay => EndTime.ToString(Constants.DEFAULT_TIME_FORMAT);
        /// <summary>
        /// For example, BreakMinutes 30 gives "30 minutes" and 0 gives "0 minutes".
        /// </summary>
        public string BreakMinutesDisplay => string.Format("{0} minutes", BreakMinutes);
        public TimeSheetNote TimeSheetNote { get; set; }
        public List<TimeSheetNote> TimeSheetNotes { get; set; }
        /// <summary>
        /// Keeps the notes created by the given employee ID whose source is MobileSubmitTimeSheet
        /// or WebStaffEntry, orders them by descending ID and returns the first one, or null if
        /// TimeSheetNotes is null or nothing matches. For example, that user's WebStaffEntry notes
        /// with IDs 4 and 9, plus ID 12 from another user, give note 9.
        /// </summary>
        public TimeSheetNote GetNotes(int id)
        {
            if (TimeSheetNotes == null) return null;

            TimeSheetNote note;

            //Sort only for these entries: 
            //Created By user
            //Source is mobile or web staff
            // Sort by ID for latest
            var sortedNotes = TimeSheetNotes.Where(t => t.CreatedBy == id &&
                (t.Source == TimeSheetNoteSource.MobileSubmitTimeSheet ||
                 t.Source == TimeSheetNoteSource.WebStaffEntry)).ToList().OrderByDescending(t => t.ID).ToList();
             
            if (sortedNotes == null || sortedNotes.Count == 0)
                return null;

            // The list is in descending ID order, so the first element is the newest matching
            // note.
            note = sortedNotes.FirstOrDefault();

            return note;
        }
        /// <summary>
        /// Newest matching note by the current user, or null; it is worked out again from
        /// TimeSheetNotes on every read.
        /// </summary>
        public TimeSheetNote GetUserNotes
        {
            get
            {
                var notes = GetNotes(UserDefaultsManager.CurrentUserEmployeeId);
                if (notes != null)
                {
                    return notes;
                }
                return null;
            }
        }
        /// <summary>
        /// Text of that same note, or an empty string when there is none.
        /// </summary>
        public string GetUserNotesDisplay
        {
            get
            {
                var notes = GetNotes(UserDefaultsManager.CurrentUserEmployeeId);
                if (notes != null)
                {
                    return notes.Note;
                }
                return string.Empty;
            }
        }
    }
}
