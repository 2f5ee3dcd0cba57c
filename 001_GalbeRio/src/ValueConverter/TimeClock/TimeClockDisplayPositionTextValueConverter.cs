/*
 * Picks the position name for a time clock shift by EmployeeScheduleType. It reads the time sheet
 * entry for clocked-in and off-shift clocks and the employee schedule for rostered, your-day and
 * clocked-out shifts. Custom employees use the schedule when present, else the time sheet, and
 * leave, unlisted types or a null binding give an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.TimeClock
{
    public class TimeClockDisplayPositionTextValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as EmployeeScheduleShift;
            if (scheduleShift == null)
            {
                return string.Empty;
            }

            // The mapping for each type matches the location text converter, so location and
            // position on a row read from the same record; for example, a clocked-in shift takes
            // both from its TimeSheetEntry.
            switch (scheduleShift.EmployeeScheduleType)
            {
                case EmployeeScheduleType.EmployeeOnLeave:
                    return string.Empty;
                case EmployeeScheduleType.TimeClockedIn:
                case EmployeeScheduleType.TimeClockOffShift:
                    return scheduleShift.TimeSheetEntry.PositionName;
                case EmployeeScheduleType.YourDay:
                case EmployeeScheduleType.OnRosterEmployeeNotClockedIn:
                case EmployeeScheduleType.TimeClockedOut:
                    return scheduleShift.EmployeeSchedule.PositionName;
                case EmployeeScheduleType.TimeClockCustomEmployee:
                    return scheduleShift.EmployeeSchedule != null ?
                        scheduleShift.EmployeeSchedule.PositionName :
                        scheduleShift.TimeSheetEntry.PositionName;
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
