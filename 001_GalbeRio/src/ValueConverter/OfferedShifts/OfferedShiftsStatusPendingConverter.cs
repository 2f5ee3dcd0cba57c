/*
 * Returns the IsStatusPending flag of the first offered shift in a grouping, so that one shift
 * stands for the whole group; a null or non-grouping value gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.OfferedShifts;

namespace GalbeRio.ValueConverter.OfferedShifts
{
    public class OfferedShiftsStatusPendingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var offeredShiftsGrouping = value as OfferedShiftsGrouping;
            if (offeredShiftsGrouping == null)
            {
                return false;
            }
            var offeredShift = offeredShiftsGrouping.OfferedShifts.FirstOrDefault().IsStatusPending;
            return offeredShift;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
