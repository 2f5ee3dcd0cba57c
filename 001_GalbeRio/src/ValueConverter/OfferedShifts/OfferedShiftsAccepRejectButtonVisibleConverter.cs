/*
 * Hides the accept and reject buttons for a group whose first offered shift is pending or approved
 * to someone else. A value that is not a group leaves the buttons visible.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.OfferedShifts;

namespace GalbeRio.ValueConverter.OfferedShifts
{
    public class OfferedShiftsAccepRejectButtonVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OfferedShiftsGrouping offeredShiftsGrouping))
            {
                return true;
            }

            // Only the first shift is checked. If OfferedShifts is empty, FirstOrDefault returns
            // null and this line throws.
            if (offeredShiftsGrouping.OfferedShifts.FirstOrDefault().IsStatusPending ||
                offeredShiftsGrouping.OfferedShifts.FirstOrDefault().IsStatusApprovedToSomeoneElse)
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
