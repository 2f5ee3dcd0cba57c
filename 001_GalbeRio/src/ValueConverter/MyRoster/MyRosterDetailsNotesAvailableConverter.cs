/*
 * Returns true only when none of the four note kinds for a shift is available, combining the
 * static checks of the position, long, short and day note converters with short-circuiting. A null
 * or non-ScheduleShift value fails every check and so returns true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterDetailsNotesAvailableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as ScheduleShift;
            return !MyRosterPositionNotesVisibleConverter.CheckAvailability(scheduleShift) && 
                !MyRosterLongNoteVisibleConverter.CheckAvailability(scheduleShift) && 
                !MyRosterShortNoteVisibleConverter.CheckAvailablity(scheduleShift) &&
                !MyRosterDayNotesVisibleConverter.CheckAvailability(scheduleShift);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
