/*
 * Builds the break summary text for a time clock shift by summing the minutes of its Break time
 * clock entries. A shift with no EmployeeSchedule is treated as a custom employee: it reads its
 * own TimeSheetEntry and shows only the minutes taken. Otherwise the schedule's entry and
 * BreakMinutes allowance give text such as 12 of 30 minutes break taken.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.TimeClock
{
    public class BreakMinutesTakenValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scheduleShift = value as EmployeeScheduleShift;
            if (scheduleShift == null)
            {
                return string.Empty;
            }

            bool _isCustomEmployee = scheduleShift.EmployeeSchedule == null;
            int _breakMinutes = scheduleShift.EmployeeSchedule == null ? scheduleShift.TimeSheetEntry.BreakMinutes : scheduleShift.EmployeeSchedule.BreakMinutes;
            TimesheetEntry _entry = scheduleShift.EmployeeSchedule == null ? scheduleShift.TimeSheetEntry : scheduleShift.EmployeeSchedule.TimeSheetEntry;
            // A null entry yields an empty list, so the text reports 0 minutes.
            List<TimeClockEntryDto> breakTimeClockEntries = (_entry == null ? new List<TimeClockEntryDto>() : _entry.TimeClockEntries).Where(tce => tce.EntryType == TimeClockEntryType.Break).ToList();
            int minutesTaken = 0;
            foreach (var entry in breakTimeClockEntries)
            {
                // A break that is still open has no TimeOut and is measured up to the device's
                // current local time.
                DateTime normalizedTimeOut = entry.TimeOut == null ? DateTime.Now : (DateTime)entry.TimeOut;
                var difference = (normalizedTimeOut - entry.TimeIn);
                // Math.Round uses banker's rounding, so 14 minutes 40 seconds rounds to 15 and
                // exactly 14.5 minutes rounds to 14.
                minutesTaken += int.Parse(Math.Round(difference.TotalMinutes).ToString());
            }

            if (_isCustomEmployee)
            {
                return string.Format("{0} minutes break taken", minutesTaken);
            }
            else
            {
                return string.Format("{0} of {1} minutes break taken",minutesTaken, _breakMinutes);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
