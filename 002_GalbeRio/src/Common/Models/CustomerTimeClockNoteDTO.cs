/*
 * Carries a note on a timesheet entry, with a customer name and the note's source.
 */
namespace GalbeRio.Common.Models
{
    public class CustomerTimeClockNoteDTO
    {
        public int ID { get; set; }
        public int TimeSheetEntryID { get; set; }
        public string Note { get; set; }
        public string CustomerName { get; set; }
        public TimeSheetNoteSource Source { get; set; }
        /// <summary>
        /// Note starts as an empty string rather than null.
        /// </summary>
        public CustomerTimeClockNoteDTO()
        {
            Note = string.Empty;
        }
    }
}
