/*
 * Bundles the schedule settings a manager view reads: notes, blackout shifts, shift confirmation,
 * subcontractor sharing, and one day note with a count.
 */
namespace GalbeRio.Common.Models
{
    public class ManagerScheduleCompanyConfig
    {
        public bool IsNotesEnabled { get; set; }
        public bool IsScheduleBlackoutShift { get; set; }
        public bool IsShiftConfirmationEnabled { get; set; }
        public ScheduleNoteModel ScheduleDayNote { get; set; }
        public int DayNotesCount { get; set; }
        public bool HasSubcontractorSharing { get; set; }
    }
}
