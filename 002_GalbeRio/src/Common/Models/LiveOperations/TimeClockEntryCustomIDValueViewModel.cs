/*
 * Holds one custom ID value recorded on a time clock entry, plus its name and a visibility flag.
 */
namespace GalbeRio.Common.Models.LiveOperations
{
    public class TimeClockEntryCustomIDValueViewModel
    {
        public string TimeClockEntryCustomValue { get; set; }
        public string CustomIDName { get; set; }
        public bool IsShowCustomID { get; set; }
    }
}
