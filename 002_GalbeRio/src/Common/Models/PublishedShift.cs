/*
 * Published shift record: location and publish IDs, start and end times, break minutes, several
 * kinds of notes, the ID of whoever wrote the invoice note, confirmation and seen flags, and links
 * to its location, position and timesheet entry.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class PublishedShift
    {
        public int Id { get; set; }
        public int LocationID { get; set; }
        public int PublishId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// BreakMinutes is a short here, while the timesheet models use int.
        /// </summary>
        public short BreakMinutes { get; set; }
        public string Notes { get; set; }
        public bool CanViewNotes { get; set; }
        /// <summary>
        /// IsConfirmed and Seen are nullable, so null is a third state separate from false.
        /// </summary>
        public bool? IsConfirmed { get; set; }
        public string LongNotes { get; set; }
        public string InternalNotes { get; set; }
        public string PositionNote { get; set; }
        public string CustomerNote { get; set; }
        public bool? Seen { get; set; }
        public string InvoiceNote { get; set; }
        public int? InvoiceNoteBy { get; set; }
        public EndTypeEnum EndType { get; set; }
        public Location Location { get; set; }
        public PositionModel Position { get; set; }
        public TimesheetEntry TimeSheetEntry { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
