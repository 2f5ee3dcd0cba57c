/*
 * Splits timesheet entry types into Work (zero) and Leave (one).
 */
namespace GalbeRio.Common.Models
{
	public enum TimeSheetEntryTypeCategory
	{
		Work,
		Leave
	}
}
