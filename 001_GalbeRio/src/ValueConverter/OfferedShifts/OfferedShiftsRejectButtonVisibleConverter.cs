/*
 * Decides whether the reject button shows for a group of offered shifts, judged from the staff
 * offer of the group's first shift; a null or non-grouping value leaves it visible.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.OfferedShifts;

namespace GalbeRio.ValueConverter.OfferedShifts
{
    public class OfferedShiftsRejectButtonVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var offeredShiftsGrouping = value as OfferedShiftsGrouping;
            if (offeredShiftsGrouping == null)
            {
                return true;
            }
            var offeredShift = offeredShiftsGrouping.OfferedShifts.FirstOrDefault().ScheduleShiftOfferDetail.StaffOffer;
            // The button is hidden only for an offer answered as not accepted that has no approval
            // value yet. For example, IsOfferAccepted false with IsApproved unset gives false,
            // while an unset IsOfferAccepted gives true.
            if (offeredShift.IsOfferAccepted.HasValue && offeredShift.IsOfferAccepted == false && !offeredShift.IsApproved.HasValue)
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
