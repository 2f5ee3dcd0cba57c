/*
 * A note on a timesheet entry with its creator's ID and its source; Note defaults to an empty
 * string, not null.
 */
namespace GalbeRio.Common.Models
{
    public class TimeSheetNote
    {
        public int ID { get; set; }
        public int TimeSheetEntryID { get; set; }
        public string Note { get; set; }
        public int CreatedBy { get; set; }
        public TimeSheetNoteSource Source { get; set; }
        public TimeSheetNote()
        {
            Note = string.Empty;
        }
    }
}
