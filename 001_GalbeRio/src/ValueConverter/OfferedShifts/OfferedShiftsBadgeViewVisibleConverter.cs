/*
 * Shows the badge only for a group that holds more than one item; null or any other value hides
 * it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Views.Common.OfferedShifts;

namespace GalbeRio.ValueConverter.OfferedShifts
{
    public class OfferedShiftsBadgeViewVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OfferedShiftsGrouping offeredShiftsGrouping))
            {
                return false;
            }

            // For example, a count of 1 gives false and a count of 2 gives true.
            return offeredShiftsGrouping.Count > 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
