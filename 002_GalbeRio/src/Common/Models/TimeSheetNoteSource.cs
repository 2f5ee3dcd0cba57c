/*
 * Identifies where a timesheet note came from, web, mobile or tablet and which clock action, with
 * the member Null at zero so that an unset value reads as Null.
 */
namespace GalbeRio.Common.Models
{
	public enum TimeSheetNoteSource
	{
        Null,
		WebStaffEntry,
		WebManagerTimeSheet,
		MobileSubmitTimeSheet,
		MobileApproveTimeSheet,
        MobileTimeClockClockIn,
        MobileTimeClockStartBreak,
        MobileTimeClockEndBreak,
        MobileTimeClockClockOut,
        TabletTimeClockClockIn,
        TabletTimeClockStartBreak,
        TabletTimeClockEndBreak,
        TabletTimeClockClockOut,
        MobileTimeClockFinishedShift,
        MobileTimeClockManagerClockIn,
        MobileTimeClockManagerClockOut,
        MobileUnscheduledTimeclockNote
	}
}
