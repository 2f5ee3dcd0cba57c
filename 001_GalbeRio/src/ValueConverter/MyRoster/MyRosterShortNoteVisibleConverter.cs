/*
 * Decides whether a shift's short note shows, through Convert for bindings and through the static
 * CheckAvailablity, spelt as it stands, which MyRosterDetailsNotesAvailableConverter calls. It
 * requires NotesEnabled in the cached company config, the shift's CanViewNotes, and a Note that is
 * neither null nor empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterShortNoteVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CheckAvailablity(value as ScheduleShift);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static bool CheckAvailablity(ScheduleShift scheduleShift)
        {
            if (scheduleShift == null)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.NotesEnabled)
            {
                return false;
            }

            if (!scheduleShift.CanViewNotes)
            {
                return false;
            }

            return !String.IsNullOrEmpty(scheduleShift.Note);
        }
    }
}
