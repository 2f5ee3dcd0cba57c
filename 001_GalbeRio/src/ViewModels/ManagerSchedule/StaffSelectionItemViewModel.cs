using System;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// One row of the staff selection list. For an employee the hours already worked in the
    /// shift's week are fetched after the row is made, and the list is asked to redraw the row.
    /// </summary>
    public class StaffSelectionItemViewModel : BaseViewModel
    {
        readonly IScheduleService _scheduleService;
        readonly EventHandler _forceViewCellUpdateHandler;
        readonly DateTime _startShift;

        public ShiftEmployeeOrSubcontractor ShiftEmployeeOrSubcontractor { get; }

        /// <summary>
        /// scheduleShiftId is the shift being edited, or null for a new shift.
        /// </summary>
        public StaffSelectionItemViewModel(ShiftEmployeeOrSubcontractor shiftEmployeeOrSubcontractor, DateTime startShift, IScheduleService scheduleService, EventHandler forceViewCellUpdateHandler, int? scheduleShiftId)
        {
            ShiftEmployeeOrSubcontractor = shiftEmployeeOrSubcontractor;
            _startShift = startShift;
            _scheduleService = scheduleService;
            _forceViewCellUpdateHandler = forceViewCellUpdateHandler;

            LoadWeekHours();
        }

        /// <summary>
        /// Fire and forget; a failed look-up leaves the hours as the list gave them.
        /// </summary>
        void LoadWeekHours()
        {
            var employee = ShiftEmployeeOrSubcontractor.Employee;
            if (ShiftEmployeeOrSubcontractor.Type != ShiftEmployeeOrSubcontractorType.Employee || employee == null || employee.EmployeeId == 0)
            {
                return;
            }

            Task.Run(async () =>
            {
                try
                {
                    employee.WeekHours = await _scheduleService.GetEmployeeWorkHours(employee.EmployeeId, _startShift.GetStartDayOfTheWeek(), _startShift.GetEndDayOfTheWeek());
                    OnPropertyChanged(nameof(ShiftEmployeeOrSubcontractor));
                    _forceViewCellUpdateHandler?.Invoke(this, null);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
