/*
 * Holds the shifts offered to the worker. Only assigning a new list through the setter raises the
 * change notification, and the constructor uses that setter; adding or removing items in the
 * current list raises none.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// The shifts the worker can choose from on the select shift page.
    /// </summary>
    public class SelectShiftPageViewModel : BaseViewModel
    {
        List<EmployeeScheduleShift> _scheduleShifts;
        public List<EmployeeScheduleShift> ScheduleShifts
        {
            get => _scheduleShifts;
            set
            {
                _scheduleShifts = value;
                OnPropertyChanged(nameof(ScheduleShifts));
            }
        }

        public SelectShiftPageViewModel(List<EmployeeScheduleShift> scheduleShifts)
        {
            ScheduleShifts = scheduleShifts;
        }
    }
}
