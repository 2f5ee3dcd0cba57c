/*
 * Decides whether the signature view shows for a time clock shift by EmployeeScheduleType.
 * Clocked-out, off-shift and on-leave shifts never show it, clocked-in shifts follow the time
 * sheet's signature flag, and rostered or your-day shifts follow the schedule position's flag.
 * Custom employees use the schedule's flag when a schedule exists, else the time sheet's flag.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.TimeClock
{
    public class IsSignatureViewValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as EmployeeScheduleShift;
            if (scheduleShift == null)
            {
                return false;
            }

            switch (scheduleShift.EmployeeScheduleType)
            {
                case EmployeeScheduleType.TimeClockedOut:
                case EmployeeScheduleType.TimeClockOffShift:
                case EmployeeScheduleType.EmployeeOnLeave:
                    return false;
                case EmployeeScheduleType.TimeClockedIn:
                    return scheduleShift.TimeSheetEntry.IsSignatureTimeClockEnabled;
                case EmployeeScheduleType.YourDay:
                case EmployeeScheduleType.OnRosterEmployeeNotClockedIn:
                    return scheduleShift.EmployeeSchedule.IsPositionSignatureTimeClockEnabled;
                case EmployeeScheduleType.TimeClockCustomEmployee:
                    return scheduleShift.EmployeeSchedule != null ?
                        scheduleShift.EmployeeSchedule.IsPositionSignatureTimeClockEnabled :
                        scheduleShift.TimeSheetEntry.IsSignatureTimeClockEnabled;
                // Any type not listed above falls back to false, as does a null or
                // non-EmployeeScheduleShift binding.
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
