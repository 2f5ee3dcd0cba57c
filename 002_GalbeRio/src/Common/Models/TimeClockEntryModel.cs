/*
 * Defines the payload for adding a clock entry: position, location and site ids, a timesheet note,
 * the entry itself, optional signature and photo bytes, custom ID answers and questions. A second
 * type pairs shifts with timesheet entries.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class AddClockEntryDto
    {
        public int? PositionId { get; set; }
        public int LocationId { get; set; }
        public int? SitePositionId { get; set; }
        public int? PublishedShiftId {  get; set; }
        public TimeSheetNote TimeSheetNote { get; set; }
        public TimeClockEntryDto Entry { get; set; }
        public byte[] SignatureByteArray { get; set; }
        public byte[] PhotoByteArray { get; set; }
        public List<CustomIDAnswer> CustomIDAnswers { get; set; }
        public List<Question.Question> Questions { get; set; }
    }

    public class TimeClockContextData
    {
        public List<EmployeeShiftModel> Shifts { get; set; }
        public List<TimesheetEntry> Entries { get; set; }
    }
}
