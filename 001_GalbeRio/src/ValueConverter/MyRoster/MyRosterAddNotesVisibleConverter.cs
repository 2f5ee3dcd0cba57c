/*
 * Decides whether the add-notes control shows for a rostered shift. The shift must have a
 * published shift with a time sheet entry, at least one Work time clock entry must exist, and
 * every Work entry must have a TimeOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterAddNotesVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as ScheduleShift;
            if(scheduleShift == null)
            {
                return false;
            }

            if(scheduleShift.PublishedShift == null)
            {
                return false;
            }

            if(scheduleShift.PublishedShift.TimeSheetEntry == null)
            {
                return false;
            }

            // Break and other entry types are ignored, so only work periods decide visibility.
            List<TimeClockEntryDto> timeClocks = scheduleShift.PublishedShift.TimeSheetEntry.TimeClockEntries.Where((tce) => { return tce.EntryType == TimeClockEntryType.Work; }).ToList();
            if(timeClocks.Count == 0)
            {
                return false;
            }

            // Any open Work entry hides the control; for example, two Work entries with one still
            // lacking a TimeOut give false.
            var incompleteTimeClockCount = timeClocks.Where((tce) => { return !tce.TimeOut.HasValue; }).ToList().Count();
            if(incompleteTimeClockCount > 0)
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
