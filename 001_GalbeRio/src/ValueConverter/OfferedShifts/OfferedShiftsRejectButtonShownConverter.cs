/*
 * Shows the reject state for a group whose first shift's staff offer was explicitly declined and
 * has no approval decision yet.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.OfferedShifts;

namespace GalbeRio.ValueConverter.OfferedShifts
{
    public class OfferedShiftsRejectButtonShownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OfferedShiftsGrouping offeredShiftsGrouping))
            {
                return false;
            }

            // Needs at least one shift with a non-null detail and staff offer; otherwise this
            // chain throws.
            var staffOffer = offeredShiftsGrouping
                                    .OfferedShifts
                                    .FirstOrDefault()
                                    .ScheduleShiftOfferDetail
                                    .StaffOffer;

            // For example, IsOfferAccepted false with IsApproved null gives true, while
            // IsOfferAccepted null, or IsApproved set to either value, gives false.
            if (staffOffer.IsOfferAccepted != null &&
                staffOffer.IsOfferAccepted == false &&
                staffOffer.IsApproved == null)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
