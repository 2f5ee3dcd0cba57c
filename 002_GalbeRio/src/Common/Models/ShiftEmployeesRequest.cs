/*
 * Carries the location, position, week range, selected times, optional shift id and employee id
 * for a request for shift employees.
 */
using System;
namespace GalbeRio.Common.Models
{
	public class ShiftEmployeesRequest
	{
		public int LocationId { get; set; }
		public int PositionId { get; set; }
		public DateTime WeekStart { get; set; }
		public DateTime WeekEnd { get; set; }
		public DateTime SelectedStartTime { get; set; }
		public DateTime SelectedEndTime { get; set; }
		public int? ScheduleShiftId { get; set; }

		public int EmployeeId { get; set; }
	}
}
