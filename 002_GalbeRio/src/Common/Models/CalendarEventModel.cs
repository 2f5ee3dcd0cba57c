/*
 * Holds one calendar entry: start and end times, an all-day flag, availability and deletion flags,
 * its location and an optional linked time-off request.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class CalendarEventModel
    {
        public int Id { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Title { get; set; }
        public bool AllDay { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsDeleted { get; set; }
        public int LocationId { get; set; }
        public TimeOffRequest TimeOffRequest { get; set; }

    }
}
