using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterLongNoteVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CheckAvailability(value as ScheduleShift);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The long note shows only when notes are enabled company-wide and in shifts, the shift
        /// allows viewing, a long note exists and, where confirmation is required, this shift is
        /// confirmed.
        /// </summary>
        public static bool CheckAvailability(ScheduleShift scheduleShift)
        {
            if (scheduleShift == null)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.NotesEnabled)
            {
                return false;
            }

            if (!CachedData.Instance.CompanyConfig.DisplayNoteInShift)
            {
                return false;
            }

            if (!scheduleShift.CanViewNotes)
            {
                return false;
            }

            if (scheduleShift.LongNote == null)
            {
                return false;
            }

            // When the company does not require confirmation, no shift waits for one, so the long
            // note shows.
            if (!CachedData.Instance.CompanyConfig.RequireShiftConfirmation)
            {
                return true;
            }

            return scheduleShift.ConfirmationStatus == ShiftConfirmationStatus.Confirmed;
        }
    }
}
