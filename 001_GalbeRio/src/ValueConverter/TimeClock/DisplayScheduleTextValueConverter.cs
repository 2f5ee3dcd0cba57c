/*
 * Builds the start-end time text for a time clock shift, picking its source by
 * EmployeeScheduleType. Clocked-in shifts show the time sheet start with N/A as the end, and
 * off-shift clocks use the time sheet's start and end. Rostered, your-day and clocked-out shifts
 * use the employee schedule, and custom employees use the schedule when present, else the time
 * sheet.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.TimeClock
{
    public class DisplayScheduleTextValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as EmployeeScheduleShift;
            if (scheduleShift == null)
            {
                return string.Empty;
            }

            // Leave and any unlisted type give an empty string, so no time shows.
            switch (scheduleShift.EmployeeScheduleType)
            {
                case EmployeeScheduleType.EmployeeOnLeave:
                    return string.Empty;
                case EmployeeScheduleType.TimeClockedIn:
                    // HH:mm is a 24-hour format, so a 9:05 pm start reads 21:05 - N/A.
                    return string.Format("{0} - N/A", scheduleShift.TimeSheetEntry.StartTime.ToString("HH:mm"));
                case EmployeeScheduleType.TimeClockOffShift:
                    return string.Format("{0} - {1}", scheduleShift.TimeSheetEntry.StartTime.ToString("HH:mm"), scheduleShift.TimeSheetEntry.EndTime.ToString("HH:mm"));
                case EmployeeScheduleType.YourDay:
                case EmployeeScheduleType.OnRosterEmployeeNotClockedIn:
                case EmployeeScheduleType.TimeClockedOut:
                    return string.Format("{0} - {1}", scheduleShift.EmployeeSchedule.StartTime.ToString("HH:mm"), scheduleShift.EmployeeSchedule.EndTime.ToString("HH:mm"));
                case EmployeeScheduleType.TimeClockCustomEmployee:
                    // When a custom employee has no schedule, the time sheet entry supplies both
                    // times instead.
                    if (scheduleShift.EmployeeSchedule != null)
                    {
                        return string.Format("{0} - {1}", scheduleShift.EmployeeSchedule.StartTime.ToString("HH:mm"), scheduleShift.EmployeeSchedule.EndTime.ToString("HH:mm"));
                    }
                    else
                    {
                        return string.Format("{0} - {1}", scheduleShift.TimeSheetEntry.StartTime.ToString("HH:mm"), scheduleShift.TimeSheetEntry.EndTime.ToString("HH:mm"));
                    }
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
