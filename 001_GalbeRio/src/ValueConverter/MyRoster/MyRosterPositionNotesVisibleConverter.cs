/*
 * Decides whether a shift's position note shows, through Convert for bindings and through the
 * static CheckAvailability that MyRosterDetailsNotesAvailableConverter also calls. It first needs
 * DisplayNoteInShift and ShowPositionNoteToStaff in the shared CachedData company config. It then
 * needs the shift's CanViewNotes and a non-empty PositionNote; a null or non-ScheduleShift value
 * gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterPositionNotesVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CheckAvailability(value as ScheduleShift);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static bool CheckAvailability(ScheduleShift scheduleShift)
        {
            if (scheduleShift == null)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.DisplayNoteInShift)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.ShowPositionNoteToStaff)
            {
                return false;
            }

            if (!scheduleShift.CanViewNotes)
            {
                return false;
            }

            if (String.IsNullOrEmpty(scheduleShift.PositionNote))
            {
                return false;
            }

            return true;
        }
    }
}
