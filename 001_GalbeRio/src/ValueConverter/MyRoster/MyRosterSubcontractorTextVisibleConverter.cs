/*
 * Passes a bound show-subcontractor flag through only when the cached company config enables both
 * NotesEnabled and ShowSubcontractorToStaff; otherwise it returns false.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterSubcontractorTextVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast runs before the config checks, so a null or non-bool value throws
            // even when the config would hide the text.
            var showSubcontractor = (bool)value;
            if (!CachedData.Instance.CompanyConfig.NotesEnabled)
            {
                return false;
            }

            if(!CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff)
            {
                return false;
            }

            return showSubcontractor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
