/*
 * Holds one dated schedule note for a location, with a flag for including it in the schedule.
 */
using System;

namespace GalbeRio.Common.Models
{
	public class ScheduleNoteModel
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public DateTime NoteDate { get; set; }
		public bool IncludeInSchedule { get; set; }
		public int LocationId { get; set; }
	}
}
