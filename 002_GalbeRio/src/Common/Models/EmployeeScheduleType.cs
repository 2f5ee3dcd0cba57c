/*
 * Enumerates schedule and time clock states for an employee, numbered from PublishedShiftClockIn
 * at zero to EmployeeOnLeave at seventeen.
 */
namespace GalbeRio.Common.Models
{
	public enum EmployeeScheduleType
	{
		PublishedShiftClockIn,
		PublishedShiftClockOut,
		PublishedShiftFinished,
		CloseUnscheduleShift,
		OpenUnscheduledShift,
		AddUnscheduleShift,
		OnBreak,
		NoShiftWithGPSState,
		ManagerScheduled,
		ManagerRequestTimeOff,
		SelfScheduled,
		YourDay,
		OnRosterEmployeeNotClockedIn,
		TimeClockedIn,
		TimeClockedOut,
		TimeClockOffShift,
		TimeClockCustomEmployee,
		EmployeeOnLeave
	}
}
