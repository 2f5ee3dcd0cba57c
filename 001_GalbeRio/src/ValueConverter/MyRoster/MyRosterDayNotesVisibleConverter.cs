/*
 * Decides whether day notes for a shift's location show, and exposes the same test as a static
 * method that MyRosterDetailsNotesAvailableConverter reuses. The shift needs a location with at
 * least one schedule note. The cached company config must also enable both DisplayNoteInShift and
 * NotesEnabled.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterDayNotesVisibleConverter : IValueConverter
    {
        /// <summary>
        /// This is an explicit interface implementation, so Convert is reachable only through an
        /// IValueConverter reference, which is how bindings call it.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CheckAvailability(value as ScheduleShift);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static bool CheckAvailability(ScheduleShift scheduleShift)
        {
            if (scheduleShift == null)
            {
                return false;
            }

            if (scheduleShift.Location == null)
            {
               return false;
            }

            if (scheduleShift.Location.ScheduleNotes == null || scheduleShift.Location.ScheduleNotes.Count == 0)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.DisplayNoteInShift)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.NotesEnabled)
            {
                return false;
            }

            return scheduleShift.Location.ScheduleNotes.Count > 0;
        }
    }
}
