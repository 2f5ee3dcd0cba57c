/*
 * Adds a note to a time sheet entry, with a numeric note source and the id of the person who
 * entered it.
 */
namespace GalbeRio.Common.Models.TimeClock
{
    public class AddTimeSheetNoteRequestModel
	{
		public int TimeSheetEntryId { get; set; }

		public int TimeSheetNoteSource { get; set; }

		public int InEnteredById { get; set; }

		public string Note { get; set; }
	}
}
